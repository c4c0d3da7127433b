// Stand-in of MCM (Mod Configuration Menu): global settings made on first use, and the attributes
// that describe each setting in its menu. No menu is shown here.
using System;

namespace MCM.Abstractions.Base.Global
{
    public abstract class GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
        private static T _instance;

        /// <summary>
        /// In this stub the instance is a plain new T() holding default property values, and
        /// nothing is read from or written to disk. MCM itself keeps these settings in a saved
        /// file.
        /// </summary>
        public static T Instance => _instance ?? (_instance = new T());

        public abstract string Id { get; }
        public abstract string DisplayName { get; }
        public virtual string FolderName => "";
        public virtual string FormatType => "json";
    }

    public abstract class AttributeGlobalSettings<T> : GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
    }
}

namespace MCM.Abstractions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingPropertyGroupAttribute : Attribute
    {
        public string GroupName { get; }
        public int GroupOrder { get; set; }

        public SettingPropertyGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class BaseSettingPropertyAttribute : Attribute
    {
        public string DisplayName { get; }
        public int Order { get; set; }
        public bool RequireRestart { get; set; }
        public string HintText { get; set; }

        protected BaseSettingPropertyAttribute(string displayName, int order = -1, bool requireRestart = true, string hintText = "")
        {
            DisplayName = displayName;
            Order = order;
            RequireRestart = requireRestart;
            HintText = hintText;
        }
    }
}

namespace MCM.Abstractions.Attributes.v2
{
    // The slider's range and format only show in the menu.
    public class SettingPropertyFloatingIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyFloatingIntegerAttribute(string displayName, float minValue, float maxValue, string valueFormat) : base(displayName)
        {
        }
    }

    public class SettingPropertyIntegerAttribute : BaseSettingPropertyAttribute
    {
        /// <summary>
        /// This stub drops minValue, maxValue and valueFormat. MCM keeps them on the attribute as
        /// properties.
        /// </summary>
        public SettingPropertyIntegerAttribute(string displayName, int minValue, int maxValue, string valueFormat) : base(displayName)
        {
        }
    }

    public class SettingPropertyButtonAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyButtonAttribute(string displayName, int order, bool requireRestart, string hintText) : base(displayName, order, requireRestart, hintText)
        {
        }
    }
}

namespace MCM.Common
{
    internal class Placeholder
    {
    }
}
