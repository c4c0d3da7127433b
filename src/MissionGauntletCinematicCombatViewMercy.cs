/*
 * Works like the _custom camera view, but it is triggered by channel-1 actions whose names contain
 * mercykill. It uses its own holder prefab, a 0.9 field of view and progress thresholds near 0.73.
 * Each tick places the holder entity first, then builds or reuses a Camera whose origin is taken
 * from that entity and which looks ahead of the agent's chest. When the action ends or
 * EnableCinematicCamera is off, the frame is handed to the free camera and the Camera is dropped.
 */
using MCM.Abstractions.Base.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Engine;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.TwoDimension;
using TaleWorlds.SaveSystem;
using TaleWorlds.Core.ViewModelCollection.ImageIdentifiers;
using TaleWorlds.ScreenSystem;
using TaleWorlds.MountAndBlade;
using SandBox.Missions.MissionLogics;
using TaleWorlds.MountAndBlade.GauntletUI.Mission;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.MissionViews.Order;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.Input;
using TaleWorlds.MountAndBlade.ViewModelCollection;
using TaleWorlds.GauntletUI;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.PrefabSystem;

namespace CinematicCombat
{
    [DefaultView]

    public class MissionGauntletCinematicCombatViewMercy : MissionView
	{
		/// <summary>
		/// Null when no custom camera is active. It is reset after every release, so the next
		/// mercykill action creates a new Camera.
		/// </summary>
		private Camera _cinematiccamera;
		private GameEntity cinematicCamera;
		private CinematicCombatSettings settings = GlobalSettings<CinematicCombatSettings>.Instance;
		private HideoutCinematicController _cinematicLogicController;
		private GameEntity _cameraHolder;

		private MatrixFrame _cameraFrame = MatrixFrame.Identity;
		private readonly Vec3 _cameraOffset = new Vec3(0.3f, 0.3f, 1.2f, -1f);

		public override void OnMissionScreenTick(float dt)
		{
			base.OnMissionScreenTick(dt);

			if (Agent.Main != null)
			{
				CinematicCameraTick(dt);
				CinematicCameraEntityTick(dt);
			}

			// Only mercykill actions trigger the camera. Any other action, or the setting being
			// off, releases it.
			if (Agent.Main != null &&
				Agent.Main.GetCurrentAction(1).Name.Contains("mercykill") && settings.EnableCinematicCamera)
			{
				SetupCamera();
				UpdateCamera(dt);
			}
			else
			{
				ReleaseCamera();
				_cinematiccamera = null;
			}
		}

		private void SetupCamera()
		{
			_cinematiccamera = _cinematiccamera ?? Camera.CreateCamera();
			var additiveCamera = base.MissionScreen.CombatCamera;
			if (additiveCamera != null)
			{
				_cinematiccamera.FillParametersFrom(additiveCamera);
			}


			// The origin comes from the holder entity, which the entity tick has just positioned
			// on this same tick.
			Vec3 position = cinematicCamera.GlobalPosition;
			Vec3 vec = this._cameraFrame.origin;
			Vec3 direction = (position + vec).NormalizedCopy();
			this.SetCameraFrame(position, direction, out this._cameraFrame);
			base.MissionScreen.CustomCamera = _cinematiccamera;
		}


		private void UpdateCamera(float dt)
		{
			Vec3 vec = this._cameraFrame.origin;
			Vec3 headGlobalPosition = Agent.Main.Position;
			Vec3 direction = (headGlobalPosition + vec).NormalizedCopy();
			this.SetCameraFrame(vec, direction, out this._cameraFrame);

			Vec3 vec2 = Agent.Main.GetChestGlobalPosition();
			Vec3 target = vec2 + Agent.Main.LookDirection * 0.7f;

			this._cinematiccamera.Frame = this._cameraFrame;
			this._cinematiccamera.LookAt(this._cinematiccamera.Position, target, Vec3.Up);
			// 0.9 gives a narrower view than the 1.3 used for _custom actions. The aspect ratio
			// and clip planes are the same.
			this._cinematiccamera.SetFovVertical(0.9f, 1.7777778f, 0.01f, 3000f);
			this._cinematiccamera.SetFovHorizontal(0.9f, 1.7777778f, 0.01f, 3000f);
		}
		private void ReleaseCamera()
		{
			if (this._cinematiccamera != null)
			{
				// The free camera resumes from the last custom frame before the custom camera is
				// detached.
				base.MissionScreen.UpdateFreeCamera(base.MissionScreen.CustomCamera.Frame);
				base.MissionScreen.CustomCamera = null;
				this._cinematiccamera.ReleaseCamera();
			}
		}

		private void SetCameraFrame(Vec3 position, Vec3 direction, out MatrixFrame cameraFrame)
		{
			cameraFrame.origin = position;
			cameraFrame.rotation.s = Vec3.Side;
			cameraFrame.rotation.f = Vec3.Up;
			cameraFrame.rotation.u = direction;
			// The given direction fills the up slot, and the frame is then rotated by 0.5 about
			// forward. LookAt re-aims the camera afterwards.
			cameraFrame.rotation.RotateAboutForward(0.5f);
		}

		private Vec3 positionLookingAt;
		private GameEntity gameEntityLookingAt;

		private void CinematicCameraTick(float dt)
		{
			{
				float maximumRange = 2f;
				float num = 0f;

				if (num > maximumRange)
				{
					positionLookingAt = Vec3.Invalid;
					gameEntityLookingAt = null;
				}
			}
		}

		private void CinematicCameraEntityTick(float dt)
		{
			// Without a valid look position the holder is removed, and the removal does nothing
			// when none exists.
			if (!this.positionLookingAt.IsValid)
			{
				this.RemoveCinematicCameraEntity();
			}

			else
			{
				this.SetupCinematicCameraEntity();
				// Up to progress 0.731 the entity sits at offsets (2.2, 0.1, 0.6) and is pushed 2
				// along the movement direction. If that position is within 1.7 or beyond 3.2 of
				// the agent, the X and Y offsets are dropped. For an agent at the origin moving
				// along +Y, the position is (2.2,2.1,0.6), about 3.1 away, so it is kept.
				if (Agent.Main.GetCurrentActionProgress(1) <= 0.731f)
				{
					float num = 2f;
					Vec3 vec = Agent.Main.GetMovementDirection().ToVec3();
					Vec3 vec2 = new Vec3(Agent.Main.Position.X + 2.2f, Agent.Main.Position.Y + 0.1f, Agent.Main.Position.Z + 0.6f);
					this.cinematicCamera.SetLocalPosition(vec2 + vec * num);
					if (Agent.Main.Position.Distance(cinematicCamera.GlobalPosition) <= 1.7f || Agent.Main.Position.Distance(cinematicCamera.GlobalPosition) >= 3.2f)
					{
						float num2 = 2f;
						Vec3 vec4 = Agent.Main.GetMovementDirection().ToVec3();
						Vec3 vec5 = new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y, Agent.Main.Position.Z + 0.6f);
						this.cinematicCamera.SetLocalPosition(vec5 + vec4 * num2);
					}
				}

				// Between 0.731 and 0.732 the entity is not moved. From 0.732 on, and only while
				// the action is still mercykill, it sits 1.75 behind the eye position.
				if (Agent.Main.GetCurrentAction(1).Name.Contains("mercykill") && Agent.Main.GetCurrentActionProgress(1) >= 0.732f)
				{
					Vec2 movementDirection = Agent.Main.GetMovementDirection();
					Vec3 position = Agent.Main.GetEyeGlobalPosition();
					Vec3 position2 = position - movementDirection.ToVec3() * 1.75f;
					this.cinematicCamera.SetLocalPosition(position2);
				}
			}
		}

		private void RemoveCinematicCameraEntity()
		{
			if (this.cinematicCamera != null)
			{
				this.cinematicCamera.RemoveAllChildren();
				// The entity is detached after its children. Nulling the field lets the next setup
				// instantiate a new one.
				this.cinematicCamera.Remove(0);
				this.cinematicCamera = null;
			}
		}
		private void SetupCinematicCameraEntity()
		{
			if (this.cinematicCamera == null)
			{
				this.cinematicCamera = GameEntity.Instantiate(Mission.Current.Scene, "CinematicCombatCameraMercy", false);

				// A new entity starts 100 above the agent. In the same tick the progress branches
				// move it, except in the 0.731 to 0.732 gap.
				this.cinematicCamera.SetLocalPosition(new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y, Agent.Main.Position.Z + 100f));

				this.cinematicCamera.SetPhysicsState(false, true);
			}
		}
	}
}
