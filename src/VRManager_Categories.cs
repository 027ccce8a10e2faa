/// <summary>
/// The part of VRManager that names the category containers.
/// </summary>
public partial class VRManager
{
    /// <summary>
    /// Child indices of containers. The containers are made in database category order, so these
    /// follow that order: the characters category (players and enemies) is the sixth, the same
    /// child DeleteAragamis reads.
    /// </summary>
    public enum CATEGORY_CONTAINERS
    {
        ENEMIES = 5,
    }
}
