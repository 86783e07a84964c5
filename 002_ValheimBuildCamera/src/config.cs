/*
 * A plain settings container: the constructor copies its eighteen arguments into the matching
 * read-write properties without clamping or validation, so the code that reads them sets any range
 * rules.
 */
using BepInEx.Configuration;


namespace Valheim_Build_Camera
{
    public class config
    {
        public float floatRangeBuildAvatar { get; set; }
        public float floatRangeBuildWorkbench { get; set; }
        /// <summary>
        /// Scales each crafting station's m_rangeBuild to give the camera's leash; with range 20
        /// and 1.5, the camera may sit up to 30 units from the nearest station before it is pulled
        /// back.
        /// </summary>
        public float floatCamRangeMultier { get; set; }
        /// <summary>
        /// Multiplies walk or run speed while the camera moves, so a value of 2 doubles its pace.
        /// </summary>
        public float floatCamSpeedMultiplier { get; set; }
        /// <summary>
        /// How far below the ground height the camera may sink before its y is pinned at that
        /// depth.
        /// </summary>
        public float floatMaxGroundDive { get; set; }

        public BepInEx.Configuration.KeyboardShortcut ksKeyBuildModeSwitch { get; set; }
        public BepInEx.Configuration.KeyboardShortcut ksKeyBuildModeSettings { get; set; }

        /// <summary>
        /// The light and demist settings are read only when the camera gadget is built on entering
        /// build mode, so a change takes effect after the next switch.
        /// </summary>
        public bool boolBuildLight { get; set; }
        public bool boolBuildDemist { get; set; }
        public float floatBuildLightIntensity { get; set; }
        public float floatBuildLightRange { get; set; }
        public float floatBuildLightFOV { get; set; }
        /// <summary>
        /// Clamped to 5..255 where it is used; the force field's end range is that value plus 5.
        /// </summary>
        public float floatBuildDemistRange { get; set; }

        public bool boolResourceToPlayer { get; set; }
        public bool boolCamInteractEnable { get; set; }
        public bool boolCamAutoPickupEnable { get; set; }
        public float floatCamAutoPickupRadius { get; set; }
        /// <summary>
        /// Added to the hovered object's hover offset to give the camera's interaction limit.
        /// </summary>
        public float floatCamInteractDistance { get; set; }


        public config(
            float _floatRangeBuildAvatar,
            float _floatRangeBuildWorkbench,
            float _floatCamRangeMultier,
            float _floatCamSpeedMultiplier,
            float _floatMaxGroundDive,

            KeyboardShortcut _ksKeyBuildModeSwitch,
            KeyboardShortcut _ksKeyBuildModeSettings,

            bool _boolBuildLight,
            bool _boolBuildDemist,
            float _floatBuildLightIntensity,
            float _floatBuildLightRange,
            float _floatBuildLightFOV,
            float _floatBuildDemistRange,

            bool _boolResourceToPlayer,
            bool _boolCamInteractEnable,
            bool _boolCamAutoPickupEnable,
            float _floatCamAutoPickupRadius,
            float _floatCamInteractDistance
        )
        {
            floatRangeBuildAvatar = _floatRangeBuildAvatar;
            floatRangeBuildWorkbench = _floatRangeBuildWorkbench;
            floatCamRangeMultier = _floatCamRangeMultier;
            floatCamSpeedMultiplier = _floatCamSpeedMultiplier;
            floatMaxGroundDive = _floatMaxGroundDive;

            ksKeyBuildModeSwitch = _ksKeyBuildModeSwitch;
            ksKeyBuildModeSettings = _ksKeyBuildModeSettings;

            boolBuildLight = _boolBuildLight;
            boolBuildDemist = _boolBuildDemist;
            floatBuildLightIntensity = _floatBuildLightIntensity;
            floatBuildLightRange = _floatBuildLightRange;
            floatBuildLightFOV = _floatBuildLightFOV;
            floatBuildDemistRange = _floatBuildDemistRange;

            boolResourceToPlayer = _boolResourceToPlayer;
            boolCamInteractEnable = _boolCamInteractEnable;
            boolCamAutoPickupEnable = _boolCamAutoPickupEnable;
            floatCamAutoPickupRadius = _floatCamAutoPickupRadius;
            floatCamInteractDistance = _floatCamInteractDistance;
        }
    }
}
