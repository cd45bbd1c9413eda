namespace MGFramework.Actions
{
// minigame 10 (punch) names the actions by this namespace: the same as Actions.IlluminateTo
public class IlluminateTo : global::Actions.IlluminateTo
{
}
}
