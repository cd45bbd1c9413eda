namespace MGFramework.Actions
{
// minigame 10 (punch) names the actions by this namespace: the same as Actions.Sequence
public class Sequence : global::Actions.Sequence
{
}
}
