/*
 * Keeps the mod's settings in two forms: BepInEx ConfigEntry objects bound to a config file in the
 * BepInEx config folder, and in-memory config and uitext objects. ModSettings first builds the
 * in-memory objects from kernal.Defaults. It then binds every entry, using those values as
 * defaults and kernal.Ranges as clamping limits. The values class copies data between the two
 * forms: getValues reads the entries into memory, setValue writes memory back into the entries,
 * and resetValues restores the in-memory defaults without touching the entries. kernal holds the
 * constant strings, limits and defaults, and its ConfigFactory builds the in-memory objects from
 * them.
 */
using BepInEx;
using BepInEx.Configuration;
using System.IO;
using UnityEngine;

namespace Valheim_Build_Camera
{
    /// <summary>
    /// Static field initializers run once, in the order written, the first time any member is
    /// touched. getCfg and txtUI must stay above the Bind calls, because every Bind reads its
    /// default from them; below, those reads would see fields not yet assigned. At that point both
    /// objects still hold the kernal.Defaults and kernal.UiTextDefaults values, so each entry's
    /// default is exactly the kernal constant. The ConfigFile is created with saveOnInit set to
    /// true, so BepInEx writes the file when it is constructed.
    /// </summary>
    public static class ModSettings
    {
        /* Config Values Reference */
        public static config getCfg = kernal.ConfigFactory.CreateConfig(getCfg);

        /* Text UI Values Reference */
        public static uitext txtUI = kernal.ConfigFactory.CreateUiText(txtUI);

        /* Init Configuration File */
        public static ConfigFile configFile = new ConfigFile(Path.Combine(Paths.ConfigPath, "Briritor's Build Camera.cfg"), true);

        /* General Section */
        public static ConfigEntry<float> distanceCanBuildFromAvatar = configFile.Bind(kernal.Sections.sectionGeneral, kernal.Keys.keyCharBuildRange, getCfg.floatRangeBuildAvatar, new ConfigDescription(kernal.Descriptions.strCharBuildRange, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeBuildChar, kernal.Ranges.MaxRanges.RangeBuildChar)));
        /// <summary>
        /// Bind returns the value stored under this section and key if the file has one, otherwise
        /// the default (100). AcceptableValueRange clamps it, so a stored 200 becomes 150
        /// (MaxRanges.RangeBuildBench) and a stored 2 becomes 5.
        /// </summary>
        public static ConfigEntry<float> distanceCanBuildFromWorkbench = configFile.Bind(kernal.Sections.sectionGeneral, kernal.Keys.keyBenchBuildRange, getCfg.floatRangeBuildWorkbench, new ConfigDescription(kernal.Descriptions.strBenchBuildRange, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeBuildBench, kernal.Ranges.MaxRanges.RangeBuildBench)));
        /// <summary>
        /// Bound with a plain description string and no acceptable-value range, so the stored true
        /// or false is used as is; the same holds for the hotkey and text entries.
        /// </summary>
        public static ConfigEntry<bool> recourceToPlayer = configFile.Bind(kernal.Sections.sectionGeneral, kernal.Keys.keyResourceToPlayer, getCfg.boolResourceToPlayer, kernal.Descriptions.strResourceToPlayer);

        /* Camera Section */
        public static ConfigEntry<float> cameraMaxGroundDive = configFile.Bind(kernal.Sections.sectionCamera, kernal.Keys.keyGroundDive, getCfg.floatMaxGroundDive, new ConfigDescription(kernal.Descriptions.strGroundDive, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeDive, kernal.Ranges.MaxRanges.RangeDive)));
        /// <summary>
        /// Limited to 0.5 through 5 with default 1, so a stored 0.25 is raised to 0.5 and a stored
        /// 10 is cut to 5.
        /// </summary>
        public static ConfigEntry<float> cameraRangeMultiplier = configFile.Bind(kernal.Sections.sectionCamera, kernal.Keys.keyCamRangeMulti, getCfg.floatCamRangeMultier, new ConfigDescription(kernal.Descriptions.strCamRangeMulti, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeCamMulti, kernal.Ranges.MaxRanges.RangeCamMulti)));
        /// <summary>
        /// Uses the same 0.5 to 5 limits as the range multiplier, with default 1.5 from
        /// kernal.Defaults.camSpeedMultiplier.
        /// </summary>
        public static ConfigEntry<float> cameraMoveSpeedMultiplier = configFile.Bind(kernal.Sections.sectionCamera, kernal.Keys.keyCamSpeedMulti, getCfg.floatCamSpeedMultiplier, new ConfigDescription(kernal.Descriptions.strCamSpeedMulti, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.SpeedCamMulti, kernal.Ranges.MaxRanges.SpeedCamMulti)));

        /* Hotkeys Section */
        public static ConfigEntry<KeyboardShortcut> keyBuildMode = configFile.Bind(kernal.Sections.sectionHotkeys, kernal.Keys.keySwitchBuildCam, getCfg.ksKeyBuildModeSwitch, kernal.Descriptions.strSwitchBuildCam);
        /// <summary>
        /// BepInEx stores KeyboardShortcut values in the file as text and parses them back on load;
        /// the default is the two-key shortcut from kernal.Defaults.keyBuildModeSettings.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> keyBuildModeSet = configFile.Bind(kernal.Sections.sectionHotkeys, kernal.Keys.keySwitchCamSet, getCfg.ksKeyBuildModeSettings, kernal.Descriptions.strSwitchCamSet);

        /* Text UI Section */
        public static ConfigEntry<string> txtuiBuildModeOff = configFile.Bind(kernal.Sections.sectionTextUI, kernal.Keys.keyTextCamOff, txtUI.txtIsDisabled, kernal.Descriptions.strTextCamOff);
        /// <summary>
        /// The text entries take their defaults from txtUI, which still holds the UiTextDefaults
        /// strings here; no validation applies, so whatever text the file holds is used.
        /// </summary>
        public static ConfigEntry<string> txtuiBuildModeOn = configFile.Bind(kernal.Sections.sectionTextUI, kernal.Keys.keyTextCamOn, txtUI.txtIsEnabled, kernal.Descriptions.strTextCamOn);
        public static ConfigEntry<string> txtuiWarnDangerNearby = configFile.Bind(kernal.Sections.sectionTextUI, kernal.Keys.keyTextDanger, txtUI.txtWarnDangerNearby, kernal.Descriptions.strTextDanger);
        public static ConfigEntry<string> txtuiWarnBeingAttacked = configFile.Bind(kernal.Sections.sectionTextUI, kernal.Keys.keyTextAttacked, txtUI.txtWarnBeingAttacked, kernal.Descriptions.strTextAttacked);
        /// <summary>
        /// The key written to the file is Text_Warn_Out_Of_Range, the value of
        /// kernal.Keys.keyTextNoBench.
        /// </summary>
        public static ConfigEntry<string> txtuiWarnOutOfRange = configFile.Bind(kernal.Sections.sectionTextUI, kernal.Keys.keyTextNoBench, txtUI.txtWarnOutOfRange, kernal.Descriptions.strTextNoBench);

        /* Build Light Section */
        public static ConfigEntry<bool> wantBuildLight = configFile.Bind(kernal.Sections.sectionBuildLight, kernal.Keys.keySwitchBuildLight, getCfg.boolBuildLight, kernal.Descriptions.strSwitchBuildLight);
        /// <summary>
        /// The angle is clamped to 15 through 135 with default 90.
        /// </summary>
        public static ConfigEntry<float> fovBuildLight = configFile.Bind(kernal.Sections.sectionBuildLight, kernal.Keys.keyFOVBuildLight, getCfg.floatBuildLightFOV, new ConfigDescription(kernal.Descriptions.strFOVBuildLight, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.FOVLight, kernal.Ranges.MaxRanges.FOVLight)));
        /// <summary>
        /// The range is clamped to 5 through 150 with default 40.
        /// </summary>
        public static ConfigEntry<float> rangeBuildLight = configFile.Bind(kernal.Sections.sectionBuildLight, kernal.Keys.keyRangeBuildLight, getCfg.floatBuildLightRange, new ConfigDescription(kernal.Descriptions.strRangeBuildLight, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeLight, kernal.Ranges.MaxRanges.RangeLight)));
        /// <summary>
        /// The brightness is clamped to 0.1 through 5 with default 2, so a stored 0 becomes 0.1.
        /// </summary>
        public static ConfigEntry<float> intesityBuildLight = configFile.Bind(kernal.Sections.sectionBuildLight, kernal.Keys.keyIntensityBuildLight, getCfg.floatBuildLightIntensity, new ConfigDescription(kernal.Descriptions.strIntensityBuildLight, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.IntensityLight, kernal.Ranges.MaxRanges.IntensityLight)));

        /* Demist Section */
        public static ConfigEntry<bool> wantBuildDemist = configFile.Bind(kernal.Sections.sectionBuildDemist, kernal.Keys.keySwitchDemist, getCfg.boolBuildDemist, kernal.Descriptions.strSwitchDemist);
        /// <summary>
        /// The range is clamped to 5 through 150 with default 100.
        /// </summary>
        public static ConfigEntry<float> rangeBuildDemist = configFile.Bind(kernal.Sections.sectionBuildDemist, kernal.Keys.keyRangeDemist, getCfg.floatBuildDemistRange, new ConfigDescription(kernal.Descriptions.strRangeDemist, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeDemist, kernal.Ranges.MaxRanges.RangeDemist)));

        /* Pickup Section */
        public static ConfigEntry<bool> isPickable = configFile.Bind(kernal.Sections.sectionPickUp, kernal.Keys.keySwitchInteract, getCfg.boolCamInteractEnable, kernal.Descriptions.strSwitchInteract);
        /// <summary>
        /// The key text that reaches the file is the value of kernal.Keys.keySwitchAutoPickUp,
        /// Range_Auto_PickUp, so that is the name under which this bool is stored.
        /// </summary>
        public static ConfigEntry<bool> isAutoPick = configFile.Bind(kernal.Sections.sectionPickUp, kernal.Keys.keySwitchAutoPickUp, getCfg.boolCamAutoPickupEnable, kernal.Descriptions.strSwitchAutoPickUp);
        /// <summary>
        /// Stored under Distance_To_PickUp and clamped to 1 through 25 with default 10, so a stored
        /// 30 becomes 25.
        /// </summary>
        public static ConfigEntry<float> rangeAutoPick = configFile.Bind(kernal.Sections.sectionPickUp, kernal.Keys.keyRangeAutoPickUp, getCfg.floatCamAutoPickupRadius, new ConfigDescription(kernal.Descriptions.strRangeAutoPickUp, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeAutoPick, kernal.Ranges.MaxRanges.RangeAutoPick)));
        /// <summary>
        /// Stored under Switch_Auto_PickUp and clamped to 1 through 10 with default 5.
        /// </summary>
        public static ConfigEntry<float> rangeInteract = configFile.Bind(kernal.Sections.sectionPickUp, kernal.Keys.keyRangeInteract, getCfg.floatCamInteractDistance, new ConfigDescription(kernal.Descriptions.strRangeInteract, new AcceptableValueRange<float>(kernal.Ranges.MinRanges.RangeInteract, kernal.Ranges.MaxRanges.RangeInteract)));
    }

    /// <summary>
    /// Holds no state; its three static methods only copy between ModSettings' ConfigEntry objects
    /// and the shared getCfg and txtUI objects, and nothing in this class fixes the order in which
    /// they are called.
    /// </summary>
    internal class values
    {
        /// <summary>
        /// Copies all 23 bound entries into memory, so afterwards getCfg and txtUI hold the user's
        /// values instead of the defaults. The first access to ModSettings runs its type
        /// initializer, so every entry is bound before the first read. Each Value read already
        /// carries any clamping applied by its range.
        /// </summary>
        public static void getValues()
        {
            /* General Section */
            ModSettings.getCfg.floatRangeBuildAvatar = ModSettings.distanceCanBuildFromAvatar.Value;
            ModSettings.getCfg.floatRangeBuildWorkbench = ModSettings.distanceCanBuildFromWorkbench.Value;
            ModSettings.getCfg.floatCamSpeedMultiplier = ModSettings.cameraMoveSpeedMultiplier.Value;
            ModSettings.getCfg.floatCamRangeMultier = ModSettings.cameraRangeMultiplier.Value;
            ModSettings.getCfg.floatMaxGroundDive = ModSettings.cameraMaxGroundDive.Value;

            /* Hotkeys Section */
            ModSettings.getCfg.ksKeyBuildModeSwitch = ModSettings.keyBuildMode.Value;
            // Hotkeys are copied into memory here, but setValue and resetValues never assign them,
            // so in-memory hotkey changes do not reach the file through this class.
            ModSettings.getCfg.ksKeyBuildModeSettings = ModSettings.keyBuildModeSet.Value;

            /*  Build Light Section */
            ModSettings.getCfg.boolBuildLight = ModSettings.wantBuildLight.Value;
            ModSettings.getCfg.boolBuildDemist = ModSettings.wantBuildDemist.Value;
            ModSettings.getCfg.floatBuildLightIntensity = ModSettings.intesityBuildLight.Value;
            ModSettings.getCfg.floatBuildLightRange = ModSettings.rangeBuildLight.Value;
            ModSettings.getCfg.floatBuildLightFOV = ModSettings.fovBuildLight.Value;

            /* Demist Section */
            ModSettings.getCfg.floatBuildDemistRange = ModSettings.rangeBuildDemist.Value;
            // A plain bool with no range, copied unchanged.
            ModSettings.getCfg.boolResourceToPlayer = ModSettings.recourceToPlayer.Value;

            /* Text UI Section */
            ModSettings.txtUI.txtIsEnabled = ModSettings.txtuiBuildModeOn.Value;
            ModSettings.txtUI.txtIsDisabled = ModSettings.txtuiBuildModeOff.Value;
            ModSettings.txtUI.txtWarnBeingAttacked = ModSettings.txtuiWarnBeingAttacked.Value;
            ModSettings.txtUI.txtWarnDangerNearby = ModSettings.txtuiWarnDangerNearby.Value;
            // Text values are copied without any check, so an edited file string reaches txtUI
            // exactly as written.
            ModSettings.txtUI.txtWarnOutOfRange = ModSettings.txtuiWarnOutOfRange.Value;

            /* Build Pick-Up Section */
            ModSettings.getCfg.boolCamInteractEnable = ModSettings.isPickable.Value;
            ModSettings.getCfg.boolCamAutoPickupEnable = ModSettings.isAutoPick.Value;
            ModSettings.getCfg.floatCamAutoPickupRadius = ModSettings.rangeAutoPick.Value;
            // Both distances come from clamped entries, so they already lie within 1 to 25 and 1
            // to 10.
            ModSettings.getCfg.floatCamInteractDistance = ModSettings.rangeInteract.Value;
        }

        /// <summary>
        /// Writes memory back into 21 of the 23 entries, all but the two hotkeys. Each assignment
        /// passes through AcceptableValueRange, so an in-memory camera speed of 8 is stored as 5
        /// while getCfg keeps 8 until getValues runs again. With BepInEx's default SaveOnConfigSet,
        /// each assignment that changes a value also saves the file.
        /// </summary>
        public static void setValue()
        {
            /* General Section */
            ModSettings.distanceCanBuildFromAvatar.Value = ModSettings.getCfg.floatRangeBuildAvatar;
            ModSettings.distanceCanBuildFromWorkbench.Value = ModSettings.getCfg.floatRangeBuildWorkbench;
            ModSettings.cameraMoveSpeedMultiplier.Value = ModSettings.getCfg.floatCamSpeedMultiplier;
            ModSettings.cameraRangeMultiplier.Value = ModSettings.getCfg.floatCamRangeMultier;
            // Clamped to -5 through 2, so an in-memory dive of 3 is stored as 2.
            ModSettings.cameraMaxGroundDive.Value = ModSettings.getCfg.floatMaxGroundDive;

            /* Build Light Section */
            ModSettings.wantBuildLight.Value = ModSettings.getCfg.boolBuildLight;
            ModSettings.wantBuildDemist.Value = ModSettings.getCfg.boolBuildDemist;
            ModSettings.intesityBuildLight.Value = ModSettings.getCfg.floatBuildLightIntensity;
            ModSettings.rangeBuildLight.Value = ModSettings.getCfg.floatBuildLightRange;
            // Clamped to 15 through 135, so an in-memory angle of 150 is stored as 135.
            ModSettings.fovBuildLight.Value = ModSettings.getCfg.floatBuildLightFOV;

            /* Demist Section */
            ModSettings.rangeBuildDemist.Value = ModSettings.getCfg.floatBuildDemistRange;
            // A bool with no range, so it is written unchanged.
            ModSettings.recourceToPlayer.Value = ModSettings.getCfg.boolResourceToPlayer;

            /* Text UI Section */
            ModSettings.txtuiBuildModeOn.Value = ModSettings.txtUI.txtIsEnabled;
            ModSettings.txtuiBuildModeOff.Value = ModSettings.txtUI.txtIsDisabled;
            ModSettings.txtuiWarnDangerNearby.Value = ModSettings.txtUI.txtWarnDangerNearby;
            ModSettings.txtuiWarnBeingAttacked.Value = ModSettings.txtUI.txtWarnBeingAttacked;
            // Text entries accept any string, so these writes are never altered.
            ModSettings.txtuiWarnOutOfRange.Value = ModSettings.txtUI.txtWarnOutOfRange;

            /* Build Pick-Up Section */
            ModSettings.isPickable.Value = ModSettings.getCfg.boolCamInteractEnable;
            ModSettings.isAutoPick.Value = ModSettings.getCfg.boolCamAutoPickupEnable;
            ModSettings.rangeAutoPick.Value = ModSettings.getCfg.floatCamAutoPickupRadius;
            // Clamped to 1 through 10, so an in-memory distance of 0 is stored as 1.
            ModSettings.rangeInteract.Value = ModSettings.getCfg.floatCamInteractDistance;
        }

        /// <summary>
        /// Resets memory only. The entries and the file keep their old values until setValue copies
        /// these defaults over, and a getValues call in between brings the old file values back.
        /// The hotkeys in getCfg are left as they are.
        /// </summary>
        public static void resetValues()
        {
            //! General Section
            ModSettings.getCfg.floatRangeBuildAvatar = kernal.Defaults.rangeBuildAvatar;
            // Every default lies inside its range, so a setValue after this reset stores them
            // unchanged.
            ModSettings.getCfg.floatRangeBuildWorkbench = kernal.Defaults.rangeBuildWorkbench;
            ModSettings.getCfg.boolResourceToPlayer = kernal.Defaults.resourceToPlayer;

            //! Camera Settings
            ModSettings.getCfg.floatMaxGroundDive = kernal.Defaults.maxGroundDive;
            ModSettings.getCfg.floatCamRangeMultier = kernal.Defaults.camRangeMultier;
            ModSettings.getCfg.floatCamSpeedMultiplier = kernal.Defaults.camSpeedMultiplier;

            //! Camera Build Light
            ModSettings.getCfg.boolBuildLight = kernal.Defaults.buildLight;
            ModSettings.getCfg.floatBuildLightFOV = kernal.Defaults.buildLightFOV;
            ModSettings.getCfg.floatBuildLightRange = kernal.Defaults.buildLightRange;
            ModSettings.getCfg.floatBuildLightIntensity = kernal.Defaults.buildLightIntensity;

            //! Camera Build De-Mist ( Fog Clear )
            ModSettings.getCfg.boolBuildDemist = kernal.Defaults.buildDemist;
            // Resets to 100, within the 5 to 150 demist limits.
            ModSettings.getCfg.floatBuildDemistRange = kernal.Defaults.buildDemistRange;

            //! UI Text
            ModSettings.txtUI.txtIsEnabled = kernal.UiTextDefaults.isEnabled;
            ModSettings.txtUI.txtIsDisabled = kernal.UiTextDefaults.isDisabled;
            ModSettings.txtUI.txtWarnDangerNearby = kernal.UiTextDefaults.warnDangerNearby;
            ModSettings.txtUI.txtWarnBeingAttacked = kernal.UiTextDefaults.warnBeingAttacked;
            // These are the same UiTextDefaults strings that txtUI was first built from.
            ModSettings.txtUI.txtWarnOutOfRange = kernal.UiTextDefaults.warnOutOfRange;

            //! Pick Up Item Setting
            ModSettings.getCfg.boolCamInteractEnable = kernal.Defaults.camInteractEnable;
            ModSettings.getCfg.boolCamAutoPickupEnable = kernal.Defaults.camAutoPickupEnable;
            ModSettings.getCfg.floatCamAutoPickupRadius = kernal.Defaults.camAutoPickupRadius;
            // Resets to 5, within the 1 to 10 limits for the interaction distance.
            ModSettings.getCfg.floatCamInteractDistance = kernal.Defaults.camInteractDistance;
        }
    }

    /// <summary>
    /// Holds no state of its own; it only groups constant tables and the factory that turns the
    /// Defaults table into in-memory objects.
    /// </summary>
    public class kernal
    {
        /// <summary>
        /// None of these strings is read in this code. Settings are stored under Sections and Keys,
        /// so changing these labels alters only the wording shown, not where values are saved.
        /// </summary>
        public class Labels
        {
            //! Settings GUI

            //! Headers, Sections
            public static readonly string lblHeader = "[ Briritor's Build-Camera Settings ]";
            public static readonly string lblGeneral = "[ General ]";

            public static readonly string lblRangeChar = "Avatar Build Range:";
            public static readonly string lblRangeBench = "Station Build Range:";

            public static readonly string lblCamControl = "[ Camera Controls ]";
            public static readonly string lblCamDive = "Camera Ground Level:";
            public static readonly string lblCamRangeMulti = "Camera Range Multiplier:";
            public static readonly string lblCamSpeedMulti = "Camera Speed Multiplier:";

            public static readonly string lblCamLight = "[ Camera Build-Light ]";
            public static readonly string lblFOVLight = "Light Scattering Angle (FOV):";
            public static readonly string lblDistLight = "Light Distance/Range:";
            public static readonly string lblIntenseLight = "Light Brightness/Intensity:";

            public static readonly string lblDemist = "[ Demister / Fog Clearer ]";
            public static readonly string lblRangeDemist = "De-Misting Range:";

            public static readonly string lblPickUp = "[ Camera Interaction & Auto-Pickup ]";
            public static readonly string lblDistPickUp = "PickUp Distance:";
            public static readonly string lblRadiusAutoPick = "Auto-Pickup Radius:";

            /// <summary>
            /// The Text UI labels are short names for the five uitext strings; the stored keys for
            /// those strings are in Keys.
            /// </summary>
            public static readonly string lblTextSet = "[ Text UI Settings ]";
            public static readonly string lblAttacked = "Attacked:";
            public static readonly string lblDanger = "Danger:";
            public static readonly string lblBenchRange = "Range:";
            public static readonly string lblCamOn = "Cam On:";
            public static readonly string lblCamOff = "Cam Off:";

            //! Checkboxes

            public static readonly string cbxResToPlayer = "Drop Resources To Player";
            public static readonly string cbxBuildLight = "Enable Extra Light on Camera";
            public static readonly string cbxDemist = "Enable De-Misting (Clear Fog)";
            public static readonly string cbxInteract = "Enable Camera Interaction";
            public static readonly string cbxAutoPickUp = "Enable Camera Auto-Pickup";

            //! Buttons
            public static readonly string btnReset = "RESET";
            /// <summary>
            /// Button captions only; they do not affect which values are saved or reset.
            /// </summary>
            public static readonly string btnSave = "SAVE & CLOSE";
        }

        //! Min-Max Values
        public class Ranges
        {
            /// <summary>
            /// Each field is paired with the same-named MaxRanges field in one AcceptableValueRange
            /// inside ModSettings. A minimum must stay below its maximum, or building the range
            /// throws and the ModSettings type initializer fails.
            /// </summary>
            public class MinRanges
            {
                //! Pickup
                public static readonly float RangeInteract = 1f;
                public static readonly float RangeAutoPick = 1f;

                //! Demist
                public static readonly float RangeDemist = 5f;

                //! Light
                public static readonly float FOVLight = 15f;
                public static readonly float RangeLight = 5f;
                public static readonly float IntensityLight = 0.1f;

                //! Build
                public static readonly float RangeBuildChar = 5f;
                public static readonly float RangeBuildBench = 5f;

                //! Camera
                public static readonly float RangeDive = -5f;
                /// <summary>
                /// RangeDive's -5 is the only negative lower limit, which lets the dive value go
                /// below zero.
                /// </summary>
                public static readonly float RangeCamMulti = 0.5f;
                public static readonly float SpeedCamMulti = 0.5f;
            }
            /// <summary>
            /// These upper limits are where Bind and setValue clamp stored values; each one must be
            /// at least the matching default, or the default itself gets cut.
            /// </summary>
            public class MaxRanges
            {
                //! Pickup
                public static readonly float RangeInteract = 10f;
                /// <summary>
                /// The auto-pickup radius tops out at 25, two and a half times its default of 10.
                /// </summary>
                public static readonly float RangeAutoPick = 25f;

                //! Demist
                public static readonly float RangeDemist = 150f;

                //! Light
                public static readonly float FOVLight = 135f;
                public static readonly float RangeLight = 150f;
                /// <summary>
                /// The intensity ceiling of 5 is 2.5 times the default brightness of 2.
                /// </summary>
                public static readonly float IntensityLight = 5f;

                //! Build
                public static readonly float RangeBuildChar = 150f;
                public static readonly float RangeBuildBench = 150f;

                //! Camera
                public static readonly float RangeDive = 2f;
                public static readonly float RangeCamMulti = 5f;
                /// <summary>
                /// Camera speed shares the 0.5 to 5 limits with the range multiplier.
                /// </summary>
                public static readonly float SpeedCamMulti = 5f;
            }
        }

        /// <summary>
        /// Every default here lies within its range in Ranges, so Bind never has to clamp a
        /// default.
        /// </summary>
        public class Defaults
        {
            //! General Section
            public static readonly float rangeBuildAvatar = 100f;
            public static readonly float rangeBuildWorkbench = 100f;

            //! Camera Section
            public static readonly float camRangeMultier = 1f;
            public static readonly float camSpeedMultiplier = 1.5f;
            /// <summary>
            /// This equals MaxRanges.RangeDive, so the dive default sits at the top of its -5 to 2
            /// range.
            /// </summary>
            public static readonly float maxGroundDive = 2f;

            //! Hotkeys Section
            public static readonly KeyboardShortcut keyBuildModeSwitch = new KeyboardShortcut(KeyCode.B);
            /// <summary>
            /// For KeyboardShortcut the first argument is the main key and the rest are modifiers,
            /// so this shortcut is RightShift pressed while Backspace is held.
            /// </summary>
            public static readonly KeyboardShortcut keyBuildModeSettings = new KeyboardShortcut(KeyCode.RightShift, KeyCode.Backspace);

            //! Build Light Section
            public static readonly bool buildLight = true;
            public static readonly bool buildDemist = true;
            public static readonly float buildLightIntensity = 2f;
            public static readonly float buildLightRange = 40f;
            /// <summary>
            /// The default angle of 90 lies in the middle of the 15 to 135 range.
            /// </summary>
            public static readonly float buildLightFOV = 90f;

            //! Build De-mist/De-Fog Setting
            public static readonly float buildDemistRange = 100f;

            //! Drops Resource Near Player
            public static readonly bool resourceToPlayer = true;

            //! Camera Item Interaction
            public static readonly bool camInteractEnable = true;
            public static readonly bool camAutoPickupEnable = true;
            public static readonly float camAutoPickupRadius = 10f;
            /// <summary>
            /// The default of 5 lies in the 1 to 10 range for the interaction distance.
            /// </summary>
            public static readonly float camInteractDistance = 5f;
        }

        /// <summary>
        /// These are the default on-screen strings. They feed both txtUI at start-up and
        /// resetValues, so editing one changes the file default and the reset target alike.
        /// </summary>
        public class UiTextDefaults
        {
            //! UI On Screen Text
            public static readonly string isEnabled = "Build-Camera enabled";
            public static readonly string isDisabled = "Build-Camera disabled";
            public static readonly string warnDangerNearby = "Be careful, danger nearby!";
            public static readonly string warnBeingAttacked = "Build Mode off: Under Attack!";
            public static readonly string warnOutOfRange = "No workbench nearby";
        }

        /// <summary>
        /// These become the section headers in the config file. Renaming one moves its entries to a
        /// new section, so values already stored under the old header are no longer read and the
        /// defaults apply.
        /// </summary>
        public class Sections
        {
            //! Section General
            public static readonly string sectionGeneral = "General";

            //! Section Camera
            public static readonly string sectionCamera = "Camera";

            //! Section Hotkeys
            public static readonly string sectionHotkeys = "Hotkeys";

            //! Section TextUI
            public static readonly string sectionTextUI = "Text UI";

            //! Section Build Light
            public static readonly string sectionBuildLight = "BuildLight";

            //! Section Build Demist
            public static readonly string sectionBuildDemist = "BuildDemist";

            // Section Pick Up
            public static readonly string sectionPickUp = "PickUp";
        }

        /// <summary>
        /// Each string is the entry name in the config file. Changing one makes Bind treat the
        /// setting as new, so a value stored under the old name is no longer read.
        /// </summary>
        public class Keys
        {
            //! General Section
            public static readonly string keyCharBuildRange = "Build_Range_Avatar";
            public static readonly string keyBenchBuildRange = "Build_Range_Workbench";
            public static readonly string keyResourceToPlayer = "Drop_Resources_Near_Player";

            //! Camera Section
            public static readonly string keyGroundDive = "Camera_Ground_Dive_Limiter";
            public static readonly string keyCamRangeMulti = "Camera_Range_Multiplier";
            public static readonly string keyCamSpeedMulti = "Camera_Speed_Multiplier";

            //! Hotkeys Section
            public static readonly string keySwitchBuildCam = "Switch_Build_Camera";
            public static readonly string keySwitchCamSet = "Switch_Settings";

            //! Text UI Section
            public static readonly string keyTextCamOff = "Text_Build_Camera_Off";
            public static readonly string keyTextCamOn = "Text_Build_Camera_On";
            public static readonly string keyTextDanger = "Text_Warn_Danger_Nearby";
            public static readonly string keyTextAttacked = "Text_Warn_Being_Attacked";
            public static readonly string keyTextNoBench = "Text_Warn_Out_Of_Range";

            //! Build Light Section
            public static readonly string keySwitchBuildLight = "Switch_Build_Light";
            public static readonly string keyFOVBuildLight = "FOV_Build_Light";
            public static readonly string keyRangeBuildLight = "Distance_Build_Light";
            public static readonly string keyIntensityBuildLight = "Intensity_Build_Light";

            //! Build Demist Section
            public static readonly string keySwitchDemist = "Switch_Build_Demist";
            public static readonly string keyRangeDemist = "Range_Build_Demist";

            // Pickup Section
            public static readonly string keySwitchInteract = "Switch_Interactibility_PickUp";
            /// <summary>
            /// The string here, Switch_Auto_PickUp, is the file key of the rangeInteract float,
            /// whatever the field name suggests.
            /// </summary>
            public static readonly string keyRangeInteract = "Switch_Auto_PickUp";
            public static readonly string keySwitchAutoPickUp = "Range_Auto_PickUp";
            /// <summary>
            /// Distance_To_PickUp is the file key used for the rangeAutoPick float.
            /// </summary>
            public static readonly string keyRangeAutoPickUp = "Distance_To_PickUp";
        }

        /// <summary>
        /// BepInEx writes these descriptions into the config file as comment text above each entry.
        /// </summary>
        public class Descriptions
        {
            //! General Section
            public static readonly string strCharBuildRange = "Distance from your avatar that you can build or repair. (Valheim default is 8)";
            public static readonly string strBenchBuildRange = "Distance from nearest workbench/stonecutter/etc. that you can build or repair. (Valheim default is 20)";
            public static readonly string strResourceToPlayer = "Drops the resources near player from destroying build-items.";

            //! Camera Section
            public static readonly string strGroundDive = "This allows to you dive into the ground by given value.";
            public static readonly string strCamRangeMulti = "Changes maximum range camera can move away from the build station. 1 means the build station's range, 2 means twice the build station range, etc.";
            public static readonly string strCamSpeedMulti = "Multiplies the speed at which the build camera pans (i.e. moves around WASD). Lower values make it slower.";

            //! Hotkeys Section
            public static readonly string strSwitchBuildCam = "Hotkey to toggle build camera. See also: " + AppInfo.keyPage;
            /// <summary>
            /// The concatenation joins a literal with the const AppInfo.keyPage, so the full text
            /// is fixed when the code is compiled.
            /// </summary>
            public static readonly string strSwitchCamSet = "Hotkey(s) to toggle build camera settings. See also: " + AppInfo.keyPage;

            //! Text UI Section
            public static readonly string strTextCamOff = "Info Text Build Camera Off";
            public static readonly string strTextCamOn = "Info Text Build Camera On";
            public static readonly string strTextDanger = "Info Text For Nearby Danger";
            public static readonly string strTextAttacked = "Info Text For Being Attacked";
            public static readonly string strTextNoBench = "Info Text For Workbench Range";

            //! Build Light Section
            public static readonly string strSwitchBuildLight = "Enabled gives an extra light attached to the camera.";
            public static readonly string strFOVBuildLight = "Sets the light-scattering angle";
            public static readonly string strRangeBuildLight = "Sets the distance of camera light.";
            public static readonly string strIntensityBuildLight = "Sets the brighness of camera light.";

            //! Build Demist Section
            public static readonly string strSwitchDemist = "Enabled will de-mist a given range in Mistland";
            public static readonly string strRangeDemist = "Sets the range of de-misting";

            //! Pickup Section
            public static readonly string strSwitchInteract = "Sets the ability to pickup items while using build-camera";
            /// <summary>
            /// Bound in ModSettings as the description of the rangeInteract entry.
            /// </summary>
            public static readonly string strRangeInteract = "Sets auto-pickup arround the camera to on/off";
            public static readonly string strSwitchAutoPickUp = "Range of auto-pickup arround the camera.";
            /// <summary>
            /// Bound in ModSettings as the description of the rangeAutoPick entry.
            /// </summary>
            public static readonly string strRangeAutoPickUp = "Defines how far you can interact with items (pickup)";
        }

        /// <summary>
        /// These are const, unlike the static readonly fields elsewhere, so their values are copied
        /// into every compiled use site and changing one needs those uses rebuilt.
        /// </summary>
        public class AppInfo
        {
            public const string appMID = "AtzesBuildCamMod";
            public const string appVER = "2.4.1";
            public const string appPLN = "Briritor's Build Camera";
            public const string keyPage = "https://docs.unity.com/en-us/engine/6000.6/script-reference/unityengine/keycode#fields";
            public const string objHintText = "BuildCamHintText";
            public const string objHintFrame = "BuildCamHintFrame";
            public const string objGadget = "BuildCamGadget";
            public const string objDemist = "BuildCamDemist";
        }

        //! Default Values
        public static class ConfigFactory
        {
            /// <summary>
            /// Builds a config from the Defaults table. The parameter e is assigned before it is
            /// ever read, and it is not passed by ref, so the caller's argument has no effect and
            /// only the returned object matters.
            /// </summary>
            public static config CreateConfig(config e)
            {
                // The 18 values are passed by position. Several neighbours are floats or bools, so
                // reordering two of them would still compile and silently swap the defaults the
                // config constructor receives.
                return e = new config
                    (
                        kernal.Defaults.rangeBuildAvatar,
                        kernal.Defaults.rangeBuildWorkbench,
                        kernal.Defaults.camRangeMultier,
                        kernal.Defaults.camSpeedMultiplier,
                        kernal.Defaults.maxGroundDive,
                        kernal.Defaults.keyBuildModeSwitch,
                        kernal.Defaults.keyBuildModeSettings,
                        kernal.Defaults.buildLight,
                        kernal.Defaults.buildDemist,
                        kernal.Defaults.buildLightIntensity,
                        kernal.Defaults.buildLightRange,
                        kernal.Defaults.buildLightFOV,
                        kernal.Defaults.buildDemistRange,
                        kernal.Defaults.resourceToPlayer,
                        kernal.Defaults.camInteractEnable,
                        kernal.Defaults.camAutoPickupEnable,
                        kernal.Defaults.camAutoPickupRadius,
                        kernal.Defaults.camInteractDistance

                    );
            }

            /// <summary>
            /// ModSettings passes txtUI while that field is still null; this does no harm, because
            /// e is overwritten before any read and the caller uses the return value.
            /// </summary>
            public static uitext CreateUiText(uitext e)
            {
                // The order matches the uitext constructor: enabled, disabled, danger nearby,
                // being attacked, out of range.
                return e = new uitext(
                    kernal.UiTextDefaults.isEnabled,
                    kernal.UiTextDefaults.isDisabled,
                    kernal.UiTextDefaults.warnDangerNearby,
                    kernal.UiTextDefaults.warnBeingAttacked,
                    kernal.UiTextDefaults.warnOutOfRange
                    );
            }
        }
    }

    /// <summary>
    /// A mutable holder for the five on-screen strings. Its public setters let getValues and
    /// resetValues replace the strings on the shared instance without building a new object.
    /// </summary>
    public class uitext
    {
        public string txtIsEnabled { get; set; }
        public string txtIsDisabled { get; set; }
        public string txtWarnDangerNearby { get; set; }
        public string txtWarnBeingAttacked { get; set; }
        public string txtWarnOutOfRange { get; set; }

        /// <summary>
        /// The parameter order is the order CreateUiText passes its strings in, and all five are
        /// strings, so a reordered call would compile and mix the texts up.
        /// </summary>
        public uitext(string _txtIsEnabled, string _txtIsDisabled, string _txtWarnDangerNearby, string _txtWarnBeingAttacked, string _warnOutOfRange)
        {
            this.txtIsEnabled = _txtIsEnabled;
            this.txtIsDisabled = _txtIsDisabled;
            this.txtWarnDangerNearby = _txtWarnDangerNearby;
            this.txtWarnBeingAttacked = _txtWarnBeingAttacked;
            this.txtWarnOutOfRange = _warnOutOfRange;
        }

    }

    /// <summary>
    /// Holds only a fixed list of item name strings; nothing in this code reads it.
    /// </summary>
    public class tools
    {
        /// <summary>
        /// readonly fixes only the array reference, so its elements can still be reassigned at run
        /// time. Each entry keeps its leading $ and exact case as written.
        /// </summary>
        public static readonly string[] toolSet = new string[] {
                "$item_hammer",
                "$item_cultivator",
                "$item_hoe",
                "$PlumgaPlantItShovel",
                "$PlumgaClutterTool",
                "$ImprovedHammer",
            };
    }
}
