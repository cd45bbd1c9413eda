namespace MG_Tools
{
// The points of a curve drawn in the scene (a ChangePath may take them as its base points).
public class PathCurve : PathVector3
{
}
}
