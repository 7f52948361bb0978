// Stand-in for DOTween (DG.Tweening): the namespace the code imports; the replacement grows here.
namespace DG.Tweening { class Placeholder { } }
