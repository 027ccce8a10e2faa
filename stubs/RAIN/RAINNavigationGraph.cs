// Stand-in for RAIN AI (RAIN.Navigation.Graph), written for this game's calls.
using System.Collections.Generic;

namespace RAIN.Navigation.Graph
{
    /// <summary>
    /// A navigation graph registered with the NavigationManager, found by its tags. The stand-in
    /// builds no walkable geometry, so a graph covers every point.
    /// </summary>
    public class RAINNavigationGraph
    {
        public RAINNavigationGraph()
        {
            Tags = new List<string>();
        }

        public List<string> Tags { get; private set; }
    }
}
