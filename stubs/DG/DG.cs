// Stand-in for DOTween and DeComments (namespaces DG.Tweening, DG.DeComments): the game imports the
// namespaces but uses nothing in them.
namespace DG.Tweening
{
    internal static class Namespace
    {
    }
}

namespace DG.DeComments
{
    internal static class Namespace
    {
    }
}
