// Stand-in for the Sony NP toolkit (Sony.NP.*), written for this game's calls.
// The game only names the type of a PSN friend (an element of an invite list); the PSN code paths
// are reached on a console only, so no PSN service and no sign-in exist here.
namespace Sony.NP.Friends
{
    public class Friend
    {
    }
}
