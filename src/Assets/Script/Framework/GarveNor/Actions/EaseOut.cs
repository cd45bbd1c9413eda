namespace GarveNor.Actions
{
// the scenes of location 05 name the actions by this namespace: the same as Actions.EaseOut
public class EaseOut : global::Actions.EaseOut
{
}
}
