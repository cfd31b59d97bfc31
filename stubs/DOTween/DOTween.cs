// Stand-in for DOTween (DG.Tweening): src only imports the namespace and calls none of its members.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
