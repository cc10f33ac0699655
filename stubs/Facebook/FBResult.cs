// Stand-in for the Facebook SDK's result type (FBResult); the game's Facebook handler only names
// it in empty callbacks.
public class FBResult
{
}
