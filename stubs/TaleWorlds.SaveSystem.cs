// Stand-in of the game's TaleWorlds.SaveSystem: the attributes and base class a save definer uses.
using System;

namespace TaleWorlds.SaveSystem
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SaveableFieldAttribute : Attribute
    {
        public int LocalSaveId { get; }

        public SaveableFieldAttribute(int localSaveId)
        {
            LocalSaveId = localSaveId;
        }
    }

    public abstract class SaveableTypeDefiner
    {
        public int SaveBaseId { get; }

        protected SaveableTypeDefiner(int saveBaseId)
        {
            SaveBaseId = saveBaseId;
        }

        protected virtual void DefineClassTypes()
        {
        }
    }
}
