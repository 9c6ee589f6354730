// Stand-in for DOTween (DG.Tweening, a third-party tweening library): imported by the scripts, nothing of it used.
namespace DG.Tweening
{
}
