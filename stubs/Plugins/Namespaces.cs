// Stand-in for namespaces the game only imports: DOTween, MasterAudio, Prime31, 2D Toolkit's runtime (nothing of them is used).
namespace DG.Tweening { internal static class DOTweenStandIn { } }
namespace DarkTonic.MasterAudio { internal static class MasterAudioStandIn { } }
namespace Prime31 { internal static class Prime31StandIn { } }
namespace tk2dRuntime { internal static class Tk2dRuntimeStandIn { } }
