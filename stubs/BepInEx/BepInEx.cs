// Stand-in for the BepInEx mod loader: plug-in attributes, BaseUnityPlugin with its logger, and
// Paths.ConfigPath, which the stand-in host sets. Not BepInEx.
using System;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// Version stays the raw string here; BepInEx parses it into a System.Version.
        /// </summary>
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID) { this.DependencyGUID = DependencyGUID; }
        public string DependencyGUID { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) { this.ProcessName = ProcessName; }
        public string ProcessName { get; }
    }

    public static class Paths
    {
        /// <summary>
        /// Publicly settable in this stub; in BepInEx the setter is private and the loader sets it.
        /// </summary>
        public static string ConfigPath { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private Logging.ManualLogSource m_logger;
        protected Logging.ManualLogSource Logger =>
            m_logger ??= new Logging.ManualLogSource(((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin)))?.Name ?? GetType().Name);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public string SourceName { get; }
        // The lines join the engine's log, which the host prints.
        public void LogInfo(object data) => UnityEngine.Debug.Messages.Add($"[Info   :{SourceName}] {data}");
        public void LogWarning(object data) => UnityEngine.Debug.Messages.Add($"[Warning:{SourceName}] {data}");
        public void LogError(object data) => UnityEngine.Debug.Messages.Add($"[Error  :{SourceName}] {data}");
    }
}
