// Stand-in for RAIN AI (RAIN.Navigation), written for this game's calls.
using RAIN.Navigation.Graph;

namespace RAIN.Navigation
{
    /// <summary>The AI's navigator: the navigation graph it paths on.</summary>
    [System.Serializable]
    public class RAINNavigator
    {
        public RAINNavigationGraph CurrentGraph { get; set; }
    }
}
