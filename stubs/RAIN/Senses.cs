// Stand-in for RAIN AI (RAIN.Perception, RAIN.Perception.Sensors), written for this game's calls.
using System.Collections.Generic;
using RAIN.Perception.Sensors;

namespace RAIN.Perception
{
    /// <summary>The AI's sensors, found by name. The sensors a rig has are scene data and are added by whoever builds it.</summary>
    [System.Serializable]
    public class BasicSenses
    {
        private readonly List<RAINSensor> sensors = new List<RAINSensor>();

        public void AddSensor(RAINSensor sensor)
        {
            if (sensor != null && !sensors.Contains(sensor))
            {
                sensors.Add(sensor);
            }
        }

        public RAINSensor GetSensor(string sensorName)
        {
            foreach (RAINSensor sensor in sensors)
            {
                if (sensor.SensorName == sensorName)
                {
                    return sensor;
                }
            }
            return null;
        }
    }
}

namespace RAIN.Perception.Sensors
{
    [System.Serializable]
    public class RAINSensor
    {
        public string SensorName { get; set; }

        public float Range { get; set; } = 10f;
    }

    /// <summary>A vision cone: its range and its full horizontal and vertical angles in degrees.</summary>
    [System.Serializable]
    public class VisualSensor : RAINSensor
    {
        public float HorizontalAngle { get; set; } = 90f;

        public float VerticalAngle { get; set; } = 90f;
    }
}
