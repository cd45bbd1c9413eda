namespace MGFramework.Actions
{
// minigame 10 (punch) names the actions by this namespace: the same as Actions.MoveTo
public class MoveTo : global::Actions.MoveTo
{
}
}
