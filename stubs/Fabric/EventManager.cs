// Stand-in for Fabric audio (Fabric), written for this game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    /// <summary>What a posted event asks of its components.</summary>
    public enum EventAction
    {
        PlaySound,
        StopSound,
        PauseSound,
        UnpauseSound,
        StopAll,
        SetSwitch,
        SetParameter,
        AddPreset,
        RemovePreset
    }

    /// <summary>One event as it was posted (stand-in record: nothing is heard, the posts are kept).</summary>
    public class PostedEvent
    {
        public string eventName;
        public EventAction action;
        public object parameter;
        public GameObject parentGameObject;
    }

    /// <summary>
    /// The scene's event manager. Events posted by name are kept in order; an event played on an
    /// object stays active until it is stopped there (or everything is stopped), and parameters
    /// set on an event are kept per object.
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        private static EventManager s_Instance;

        private readonly List<PostedEvent> m_Posted = new List<PostedEvent>();
        private readonly HashSet<(string, GameObject)> m_Active = new HashSet<(string, GameObject)>();
        private readonly HashSet<(string, GameObject)> m_Paused = new HashSet<(string, GameObject)>();
        private readonly Dictionary<(string, string, GameObject), float> m_Parameters = new Dictionary<(string, string, GameObject), float>();
        private readonly List<string> m_Presets = new List<string>();

        /// <summary>The manager in the scene; one is made on a new object when the scene has none.</summary>
        public static EventManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<EventManager>();
                }
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("EventManager").AddComponent<EventManager>();
                }
                return s_Instance;
            }
        }

        /// <summary>Every event posted so far, oldest first (stand-in only).</summary>
        public IList<PostedEvent> PostedEvents
        {
            get { return m_Posted.AsReadOnly(); }
        }

        /// <summary>The dynamic-mixer presets now applied, in the order they were added (stand-in only).</summary>
        public IList<string> ActivePresets
        {
            get { return m_Presets.AsReadOnly(); }
        }

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
        }

        private void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        public bool PostEvent(string eventName, GameObject parentGameObject)
        {
            return PostEvent(eventName, EventAction.PlaySound, null, parentGameObject);
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return PostEvent(eventName, eventAction, null, null);
        }

        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return false;
            }
            m_Posted.Add(new PostedEvent { eventName = eventName, action = eventAction, parameter = parameter, parentGameObject = parentGameObject });
            var key = (eventName, parentGameObject);
            switch (eventAction)
            {
                case EventAction.PlaySound:
                    m_Active.Add(key);
                    m_Paused.Remove(key);
                    break;
                case EventAction.StopSound:
                    StopMatching(eventName, parentGameObject);
                    break;
                case EventAction.PauseSound:
                    if (m_Active.Contains(key))
                    {
                        m_Paused.Add(key);
                    }
                    break;
                case EventAction.UnpauseSound:
                    m_Paused.Remove(key);
                    break;
                case EventAction.StopAll:
                    m_Active.Clear();
                    m_Paused.Clear();
                    break;
                case EventAction.AddPreset:
                    if (!m_Presets.Contains(eventName))
                    {
                        m_Presets.Add(eventName);
                    }
                    break;
                case EventAction.RemovePreset:
                    m_Presets.Remove(eventName);
                    break;
            }
            return true;
        }

        // Stopping without an object stops the event wherever it plays.
        private void StopMatching(string eventName, GameObject parentGameObject)
        {
            m_Active.RemoveWhere(k => k.Item1 == eventName && (parentGameObject == null || k.Item2 == parentGameObject));
            m_Paused.RemoveWhere(k => k.Item1 == eventName && (parentGameObject == null || k.Item2 == parentGameObject));
        }

        public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
        {
            m_Parameters[(eventName, parameterName, parentGameObject)] = value;
        }

        /// <summary>The value last set for this event, parameter and object; false when none was set (stand-in only).</summary>
        public bool TryGetParameter(string eventName, string parameterName, GameObject parentGameObject, out float value)
        {
            return m_Parameters.TryGetValue((eventName, parameterName, parentGameObject), out value);
        }
    }
}
