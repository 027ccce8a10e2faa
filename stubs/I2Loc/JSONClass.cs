// Stand-in for I2 Localization (I2.Loc), written for this game's calls.
namespace I2.Loc.SimpleJSON
{
    /// <summary>I2 carries its own copy of SimpleJSON; here its object type is the SimpleJSON one.</summary>
    public class JSONClass : global::SimpleJSON.JSONClass
    {
    }
}
