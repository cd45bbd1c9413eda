// An ActiveZone of free shape: its object carries a mesh collider cut to the region.
public class ActiveRegion : ActiveZone
{
}
