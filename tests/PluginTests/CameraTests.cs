/*
 * Drives the build-camera plug-in through the game host: input goes in through ZInput and Input,
 * time passes a frame or a second at a time, and the tests check build mode, HUD messages, the
 * camera transform, the avatar and the written settings file. CameraTestBase supplies the shared
 * steps: equipping tools, spawning a workbench, pressing the B switch key and turning the camera
 * on. Its Dispose undoes whatever a test changed, so the tests do not depend on their order. Most
 * tests begin with CameraOn, which asserts that the camera came on, so a failed switch shows up
 * before the test's own checks.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Valheim_Build_Camera;
using Xunit;

namespace PluginTests
{
    /// <summary>The avatar, the game camera and a way to switch the build camera on; every test leaves them as it found them.</summary>
    public abstract class CameraTestBase : HostTest
    {
        protected static Player Avatar => GameHost.LocalPlayer;
        protected static Transform View => GameCamera.instance.transform;
        /// <summary>
        /// Last with a predicate throws when no message of that type has been shown, so a missing
        /// message fails the test rather than comparing against null.
        /// </summary>
        protected static string LastMessage(MessageHud.MessageType type) => MessageHud.instance.m_shown.Last(m => m.type == type).text;

        /// <summary>Puts the named tools in the hotbar and takes the first into the right hand with its key.</summary>
        protected static void HoldTools(params string[] tools)
        {
            // On an empty inventory AddItem takes the first free slot in row order, so the first
            // tool lands at (0, 0), the slot Hotbar1 selects; the tap is only handled once the
            // frame runs.
            foreach (string tool in tools) Avatar.GetInventory().AddItem(GameHost.Item(tool));
            ZInput.Tap("Hotbar1");
            GameHost.Frames(1);
        }

        protected GameObject Workbench(Vector3 position)
        {
            GameObject bench = Spawn("piece_workbench", position);
            // The frame lets the station register, since CraftingStation adds itself to its list
            // in Start, not Awake.
            GameHost.Frames(1);
            return bench;
        }

        protected static void PressSwitch()
        {
            Input.Tap(KeyCode.B);
            GameHost.Frames(1);
        }

        /// <summary>A hammer in hand and a workbench close by, then the switch key.</summary>
        protected GameObject CameraOn()
        {
            // The hoe is a second build tool for tests that switch to Hotbar2; the bench 5 units
            // ahead is well inside range, unlike the 120 units that
            // CameraStaysOffWithoutAToolOrAStationInRange shows is too far.
            HoldTools("Hammer", "Hoe");
            GameObject bench = Workbench(new Vector3(0f, 0f, 5f));
            PressSwitch();
            Assert.True(BuildMode.isInBuildMode());
            return bench;
        }

        public override void Dispose()
        {
            if (BuildMode.isInBuildMode()) BuildMode.disableBuildMode(false);
            // ZInput keeps a held button down across frames until Release, while taps end with
            // their frame, so only the buttons tests hold need releasing.
            foreach (string button in new[] { "Forward", "JoyLTrigger", "JoyHide", "Hide" }) ZInput.Release(button);
            // PlatformPrefs and Game's pause flag are static and outlive the test, so both are
            // reset here.
            PlatformPrefs.SetInt("InvertMouse", 0);
            Game.Unpause();
            base.Dispose();
            Avatar.HideHandItems();
            // GetAllItems returns the inventory's own list, so clearing it empties the inventory
            // without AddItem or RemoveItem and without calling m_onChanged.
            Avatar.GetInventory().GetAllItems().Clear();
            Avatar.transform.position = Vector3.zero;
            Avatar.m_health = 100f;
            Avatar.m_eye.localRotation = Quaternion.identity;
            GameHost.Frames(1);
        }
    }

    public class CameraTests : CameraTestBase
    {
        [Fact]
        public void SettingsFileHoldsEverySettingAndReadsValuesBack()
        {
            string file = File.ReadAllText(CameraConfig);
            // Counting lines that contain " = " gives one per setting, 23 in all; comment lines
            // such as "# Default value: 100" use a colon and are not counted.
            Assert.Equal(23, file.Split('\n').Count(line => line.Contains(" = ")));
            Assert.Contains("[General]\n\n## Distance from your avatar that you can build or repair. (Valheim default is 8)\n# Setting type: Single\n# Default value: 100\n# Acceptable value range: From 5 to 150\nBuild_Range_Avatar = 100\n", file);
            Assert.Contains("# Acceptable value range: From 0.5 to 5\nCamera_Speed_Multiplier = 2\n", file);
            Assert.Contains("Distance_Build_Light = 150\n", file);
            Assert.Contains("[Hotkeys]", file);
            Assert.Contains("Switch_Settings = RightShift + Backspace\n", file);
            Assert.Contains("[Text UI]", file);
            Assert.Contains("Text_Warn_Out_Of_Range = No workbench nearby\n", file);
            // The values written to the file are also the ones loaded into ModSettings.getCfg:
            // speed multiplier 2 and build light range 150.
            Assert.Equal((2f, 150f), (ModSettings.getCfg.floatCamSpeedMultiplier, ModSettings.getCfg.floatBuildLightRange));

        }

        [Fact]
        public void SwitchKeyTurnsTheCameraOnAndOffNearAStation()
        {
            CameraOn();
            Assert.Equal("Build-Camera enabled", LastMessage(MessageHud.MessageType.Center));
            Transform gadget = View.Cast<Transform>().Single(t => t.name == "BuildCamGadget");
            Light light = gadget.GetComponent<Light>();
            // The spot light's range of 150 matches Distance_Build_Light in the settings file.
            Assert.Equal((LightType.Spot, 90f, 2f, 150f), (light.type, light.spotAngle, light.intensity, light.range));
            Transform demist = gadget.Cast<Transform>().Single(t => t.name == "BuildCamDemist");
            Assert.Equal(100f, demist.GetComponent<ParticleSystemForceField>().startRange);
            // The delay is expected to be 0, against the Demister field default of 1.
            Assert.Equal(0f, demist.GetComponent<Demister>().m_disableForcefieldDelay);

            PressSwitch();
            Assert.False(BuildMode.isInBuildMode());
            Assert.Equal("Build-Camera disabled", LastMessage(MessageHud.MessageType.Center));
            Assert.DoesNotContain(View.Cast<Transform>(), t => t.name == "BuildCamGadget");

            // Holding JoyLTrigger and tapping JoyLBumper is the gamepad switch, which the hint
            // shows as 'L1 + L2' on a PlayStation pad; Dispose releases the held trigger.
            ZInput.Hold("JoyLTrigger");
            ZInput.Tap("JoyLBumper");
            GameHost.Frames(1);
            Assert.True(BuildMode.isInBuildMode());
        }

        [Fact]
        public void CameraStaysOffWithoutAToolOrAStationInRange()
        {
            GameObject near = Workbench(new Vector3(0f, 0f, 5f));
            PressSwitch();
            Assert.False(BuildMode.isInBuildMode());

            // The near bench is destroyed at once so that only the bench 120 units away counts,
            // and that distance is out of range, so the switch does nothing again.
            Object.DestroyImmediate(near);
            HoldTools("Hammer");
            Workbench(new Vector3(0f, 0f, 120f));
            PressSwitch();
            Assert.False(BuildMode.isInBuildMode());
        }

        [Fact]
        public void UnequippingOrDamageTurnsItOff()
        {
            CameraOn();
            // A 1-point hit is enough to turn the camera off, and the TopLeft message records the
            // reason.
            Avatar.Damage(new HitData { m_damage = 1f });
            Assert.False(BuildMode.isInBuildMode());
            Assert.Equal("<color=red>Build Mode off: Under Attack!</color>", LastMessage(MessageHud.MessageType.TopLeft));

            PressSwitch();
            Assert.True(BuildMode.isInBuildMode());
            // Tapping Hotbar1 again on the hammer already in hand puts it away; two frames pass
            // before the camera is checked as off.
            ZInput.Tap("Hotbar1");
            GameHost.Frames(2);
            Assert.False(BuildMode.isInBuildMode());
            Assert.Equal("Build-Camera disabled", LastMessage(MessageHud.MessageType.Center));
        }

        [Fact]
        public void CameraFliesFreeWhileTheAvatarHoldsStill()
        {
            CameraOn();
            Vector3 start = View.position;
            // With Forward held for one second, the camera is expected 1.6 × 2 = 3.2 units further
            // along +z, the 2 being the Camera_Speed_Multiplier value, while the avatar stays at
            // the origin.
            ZInput.Hold("Forward");
            GameHost.Seconds(1f);
            ZInput.Release("Forward");
            Near(start + Vector3.forward * (1.6f * 2f), View.position);
            Assert.Equal(Vector3.zero, Avatar.transform.position);

            ZInput.MouseDelta = new Vector2(30f, 10f);
            GameHost.Frames(1);
            // A mouse delta of (30, 10) turns yaw by +30 and pitch by -10, which Unity reports as
            // 350, checked to 0.01 degrees.
            Near(new Vector3(350f, 30f, 0f), View.rotation.eulerAngles, 0.01f);
            PlatformPrefs.SetInt("InvertMouse", 1);
            // With InvertMouse at 1, a y delta of 200 would take pitch from -10 to +190; the
            // asserted 89 shows the direction is inverted and the pitch clamped short of straight
            // down.
            ZInput.MouseDelta = new Vector2(0f, 200f);
            GameHost.Frames(1);
            Assert.Equal(89f, View.rotation.eulerAngles.x, 2);

            // While the game is paused, five frames with Forward held leave the camera exactly
            // where it was.
            Game.Pause();
            Vector3 paused = View.position;
            ZInput.Hold("Forward");
            GameHost.Frames(5);
            Assert.Equal(paused, View.position);
        }

        [Fact]
        public void CameraIsKeptInRangeAndAboveTheGround()
        {
            GameObject bench = CameraOn();
            // A camera put 130 units from the bench along x is pulled back to 100 from it within
            // one frame.
            View.position = bench.transform.position + new Vector3(130f, 5f, 0f);
            GameHost.Frames(1);
            Assert.Equal(100f, Vector3.Distance(View.position, bench.transform.position), 2);
            View.position = new Vector3(3f, -10f, 5f);
            GameHost.Frames(1);
            Assert.Equal(-2f, View.position.y, 4);

            // Object.Destroy takes effect at the end of the frame, so two frames pass before
            // checking that losing the only bench turns the camera off.
            Object.Destroy(bench);
            GameHost.Frames(2);
            Assert.False(BuildMode.isInBuildMode());
        }

        [Fact]
        public void AvatarKeysAreLimitedWhileTheCameraIsOn()
        {
            // JoyHide is held before the camera comes on; once it is on, GetButton reports it up
            // and JoyCrouch gives no press.
            ZInput.Hold("JoyHide");
            Assert.True(ZInput.GetButton("JoyHide"));
            CameraOn();
            Assert.False(ZInput.GetButton("JoyHide"));
            Assert.False(ZInput.GetButtonDown("JoyCrouch"));

            ZInput.MouseDelta = new Vector2(0f, -45f);
            GameHost.Frames(2);
            // A 45° downward look meets flat ground as far ahead of the camera as the camera is
            // high, so z = -4 + 1.6 places the camera 4 units behind the avatar (the GameCamera
            // distance) and 1.6 above the ground.
            Near(new Vector3(0f, 0f, -4f + 1.6f), Avatar.m_placementPoint);
            Assert.True(Avatar.m_placementValid);
            // The 100 matches Build_Range_Avatar in the settings file.
            Assert.Equal(100f, Avatar.m_maxPlaceDistance);

            // Hotbar2 takes the hoe from CameraOn; switching to another build tool keeps the
            // camera on.
            ZInput.Tap("Hotbar2");
            GameHost.Frames(1);
            Assert.True(BuildMode.isInBuildMode());
            Assert.True(BuildMode.isToolEquipped(Avatar));
            // Holding Hide puts the tool away, and within two frames the camera is off.
            ZInput.Hold("Hide");
            GameHost.Frames(2);
            Assert.False(BuildMode.isToolEquipped(Avatar));
            Assert.False(BuildMode.isInBuildMode());
        }

        [Fact]
        public void StationsBuildOverTheConfiguredRange()
        {
            // Though this bench stands 300 units away, after one frame its build range reads 100,
            // the station range from the settings.
            CraftingStation raised = Workbench(new Vector3(0f, 0f, 300f)).GetComponent<CraftingStation>();
            Assert.Equal(100f, raised.m_rangeBuild);
            CraftingStation wide = Spawn("piece_workbench", new Vector3(0f, 0f, 320f)).GetComponent<CraftingStation>();
            // A range already above that, 120, survives a frame and a read through
            // GetStationBuildRange, so ranges are raised and not lowered.
            wide.m_rangeBuild = 120f;
            GameHost.Frames(1);
            Assert.Equal(120f, wide.m_rangeBuild);
            Assert.Equal(120f, wide.GetStationBuildRange());
            Assert.Equal(120f, wide.m_rangeBuild);
        }

        [Fact]
        public void TornDownPiecesDropAtTheAvatarsFeet()
        {
            CameraOn();
            // The trough stands 20 units away on both axes, yet its resources are expected at the
            // avatar's feet, within 0.3 of (0, 0.1, 0), and not at the piece.
            Piece piece = Spawn("selvero_FeedingTrough", new Vector3(20f, 0f, 20f)).GetComponent<Piece>();
            piece.DropResources();
            ItemDrop[] dropped = Drops().Where(d => d.m_itemData.m_shared.m_name is "$item_wood" or "$item_bronzenails").ToArray();
            // Two stacks, 20 wood and 4 bronze nails, in that order.
            Assert.Equal(new[] { 20, 4 }, dropped.Select(d => d.m_itemData.m_stack));
            Assert.All(dropped, d => Near(new Vector3(0f, 0.1f, 0f), d.transform.position, 0.3f));
            // Dispose does not remove drops, so the test destroys them itself.
            foreach (ItemDrop drop in dropped) Object.DestroyImmediate(drop.gameObject);
        }
    }
}
