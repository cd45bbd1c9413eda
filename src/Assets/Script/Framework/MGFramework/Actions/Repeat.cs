namespace MGFramework.Actions
{
// minigame 10 (punch) names the actions by this namespace: the same as Actions.Repeat
public class Repeat : global::Actions.Repeat
{
}
}
