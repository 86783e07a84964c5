// Stand-in for the game's camera, HUD, menus, pause, terrain height, input and preferences, written
// from what the plug-ins call. Input and the HUD's states are fed by the stand-in host. Not the game's code.
using System.Collections.Generic;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;
    public float m_distance = 4f;

    private void Awake() => instance = this;
    private void LateUpdate() => UpdateCamera(Time.deltaTime);

    /// <summary>Keeps the camera behind the avatar's eye, looking where the eye looks.</summary>
    private void UpdateCamera(float dt)
    {
        Player player = Player.m_localPlayer;
        if (!player) return;
        transform.rotation = player.m_eye.rotation;
        transform.position = player.m_eye.position - player.m_eye.forward * m_distance;
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }
    public static MessageHud instance;
    /// <summary>Every message shown, in order, for the host to read.</summary>
    public readonly List<(MessageType type, string text)> m_shown = new List<(MessageType, string)>();

    private void Awake() => instance = this;
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null) => m_shown.Add((type, text));
}

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public bool m_userHidden;
    public bool m_radialOpen;
    public GameObject m_pieceSelectionWindow;

    private void Awake() => instance = this;
    public bool IsVisible() => !m_userHidden;
    public static bool IsPieceSelectionVisible() => instance && instance.m_pieceSelectionWindow && instance.m_pieceSelectionWindow.activeSelf;
    public static bool InRadial() => instance && instance.m_radialOpen;
    /// <summary>The build HUD is drawn by the game's UI; the stand-in draws nothing.</summary>
    private void UpdateBuild(Player player, bool forceUpdateAllBuildStatuses) { }
}

public class Minimap : MonoBehaviour
{
    public static Minimap instance;
    public bool m_largeMapOpen;
    private void Awake() => instance = this;
    public static bool IsOpen() => instance && instance.m_largeMapOpen;
}

public class Menu : MonoBehaviour
{
    public static Menu instance;
    public Transform m_root;
    private void Awake() => instance = this;
    public static bool IsVisible() => instance && instance.m_root && instance.m_root.gameObject.activeSelf;
    public static bool IsActive() => IsVisible();
}

public class Console : MonoBehaviour
{
    public static Console instance;
    public bool m_visible;
    private void Awake() => instance = this;
    public static bool IsVisible() => instance && instance.m_visible;
}

public static class Game
{
    private static bool s_paused;
    public static void Pause() => s_paused = true;
    public static void Unpause() => s_paused = false;
    public static bool IsPaused() => s_paused;
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    private void Awake() => instance = this;

    /// <summary>The height of the terrain colliders under the point, when there is terrain there.</summary>
    public bool GetGroundHeight(Vector3 p, out float height)
    {
        bool found = Physics.Raycast(new Vector3(p.x, 10000f, p.z), -Vector3.up, out RaycastHit hit, 20000f, LayerMask.GetMask("terrain"));
        height = found ? hit.point.y : 0f;
        return found;
    }
}

public class Demister : MonoBehaviour
{
    public float m_disableForcefieldDelay = 1f;
}

public static class PlatformPrefs
{
    private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
    public static float GetFloat(string key, float defaultValue) => s_values.TryGetValue(key, out object v) ? (float)v : defaultValue;
    public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out object v) ? (int)v : defaultValue;
    public static void SetFloat(string key, float value) => s_values[key] = value;
    public static void SetInt(string key, int value) => s_values[key] = value;
}

public enum GamepadType { Generic, PlayStation4, PlayStation5, Switch }

/// <summary>Buttons by name, held or pressed this frame, with mouse and stick values that the host feeds.</summary>
public static class ZInput
{
    private static readonly HashSet<string> s_held = new HashSet<string>();
    private static readonly HashSet<string> s_down = new HashSet<string>();
    private static readonly HashSet<string> s_tapped = new HashSet<string>();
    public static Vector2 MouseDelta, LeftStick, RightStick;
    public static bool GamepadActive;
    public static Valheim.SettingsGui.GamepadGlyphs CurrentGlyph { get; set; }
    public static GamepadType ConnectedGamepadType { get; set; }

    static ZInput() => Engine.FrameEnded += () =>
    {
        s_down.Clear();
        s_held.ExceptWith(s_tapped);
        s_tapped.Clear();
        MouseDelta = Vector2.zero;
    };

    /// <summary>Host input: held until released.</summary>
    public static void Hold(string name) { if (s_held.Add(name)) s_down.Add(name); }
    public static void Release(string name) => s_held.Remove(name);
    /// <summary>Host input: pressed this frame and released at its end.</summary>
    public static void Tap(string name) { Hold(name); s_tapped.Add(name); }

    public static bool GetButton(string name) => s_held.Contains(name);
    public static bool GetButtonDown(string name) => s_down.Contains(name);
    public static bool IsMouseActive() => !GamepadActive;
    public static bool IsGamepadActive() => GamepadActive;
    public static Vector2 GetMouseDelta() => MouseDelta;
    public static float GetJoyLeftStickX() => LeftStick.x;
    public static float GetJoyLeftStickY() => LeftStick.y;
    public static float GetJoyRightStickX() => RightStick.x;
    public static float GetJoyRightStickY() => RightStick.y;
}

/// <summary>The game's language setting, which Jotunn's translations follow.</summary>
public class Localization
{
    public static readonly Localization instance = new Localization();
    private string m_language = "English";
    public string GetSelectedLanguage() => m_language;
    public void SetLanguage(string language) => m_language = language;
}

namespace Valheim.SettingsGui
{
    public enum GamepadGlyphs { Auto, Xbox, PlayStation, Switch }
}

namespace Splatform
{
    // The plug-ins import this namespace and use nothing from it.
    internal static class NamespaceMarker { }
}
