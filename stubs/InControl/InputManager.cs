// Stand-in for InControl (InControl), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// The devices, the active device and the input tick. The tick runs once per frame: from a
    /// hidden updater object (kept across scene loads) or from the first input read in the frame,
    /// whichever comes first. Each tick commits the devices' control values, makes the device that
    /// just got input the active one, updates every action set and raises OnUpdate.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static readonly List<WeakReference<PlayerActionSet>> actionSets = new List<WeakReference<PlayerActionSet>>();
        private static InputDevice activeDevice = InputDevice.Null;
        private static InControlUpdater updater;
        private static int lastTickFrame = -1;
        private static bool ticking;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;
        public static event Action<ulong, float> OnUpdate;

        public static ulong CurrentTick { get; private set; }

        /// <summary>The device that last gave input; InputDevice.Null when there is none.</summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                UpdateIfNeeded();
                return activeDevice;
            }
        }

        /// <summary>True while any keyboard key is held.</summary>
        public static bool AnyKeyIsPressed
        {
            get { return KeyMap.AnyHeld(); }
        }

        public static void AttachDevice(InputDevice device)
        {
            if (device == null || device == InputDevice.Null || devices.Contains(device))
            {
                return;
            }
            devices.Add(device);
            Action<InputDevice> attached = OnDeviceAttached;
            if (attached != null)
            {
                attached(device);
            }
            if (activeDevice == InputDevice.Null)
            {
                ChangeActiveDevice(device);
            }
        }

        public static void DetachDevice(InputDevice device)
        {
            if (device == null || !devices.Remove(device))
            {
                return;
            }
            Action<InputDevice> detached = OnDeviceDetached;
            if (detached != null)
            {
                detached(device);
            }
            if (activeDevice == device)
            {
                ChangeActiveDevice(devices.Count > 0 ? devices[0] : InputDevice.Null);
            }
        }

        private static void ChangeActiveDevice(InputDevice device)
        {
            activeDevice = device;
            Action<InputDevice> changed = OnActiveDeviceChanged;
            if (changed != null)
            {
                changed(device);
            }
        }

        internal static void AttachPlayerActionSet(PlayerActionSet set)
        {
            actionSets.Add(new WeakReference<PlayerActionSet>(set));
            EnsureUpdater();
        }

        /// <summary>Runs this frame's tick if it has not run yet.</summary>
        internal static void UpdateIfNeeded()
        {
            if (ticking)
            {
                return;
            }
            EnsureUpdater();
            int frame = Time.frameCount;
            if (frame == lastTickFrame)
            {
                return;
            }
            lastTickFrame = frame;
            ticking = true;
            try
            {
                Tick();
            }
            finally
            {
                ticking = false;
            }
        }

        private static void Tick()
        {
            CurrentTick++;
            InputDevice gotInput = null;
            foreach (InputDevice device in devices.ToArray())
            {
                if (device.Commit() && gotInput == null)
                {
                    gotInput = device;
                }
            }
            if (gotInput != null && gotInput != activeDevice)
            {
                ChangeActiveDevice(gotInput);
            }
            for (int i = actionSets.Count - 1; i >= 0; i--)
            {
                PlayerActionSet set;
                if (!actionSets[i].TryGetTarget(out set))
                {
                    actionSets.RemoveAt(i);
                }
            }
            foreach (WeakReference<PlayerActionSet> reference in actionSets.ToArray())
            {
                PlayerActionSet set;
                if (reference.TryGetTarget(out set))
                {
                    set.Update(activeDevice);
                }
            }
            Action<ulong, float> update = OnUpdate;
            if (update != null)
            {
                update(CurrentTick, Time.deltaTime);
            }
        }

        private static void EnsureUpdater()
        {
            if (updater != null)
            {
                return;
            }
            // A new updater means a fresh player loop (first use, or after the loop was reset and
            // its frame count restarted), so the next read runs a tick whatever the frame number.
            lastTickFrame = -1;
            GameObject go = new GameObject("InControl");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<InControlUpdater>();
        }
    }

    /// <summary>The hidden object whose Update runs the input tick every frame.</summary>
    internal sealed class InControlUpdater : MonoBehaviour
    {
        void Update()
        {
            InputManager.UpdateIfNeeded();
        }
    }
}
