// Stand-in for the studio SDK's namespaces that the game imports without using any of their types
// (RGCrypt, RG, RG.CS, com.rg.iap, GameUtilRepository.Components, JalleLix.SMQTypes): empty markers.
namespace RGCrypt { internal static class NamespaceMarker { } }
namespace RG { internal static class NamespaceMarker { } }
namespace RG.CS { internal static class NamespaceMarker { } }
namespace com.rg.iap { internal static class NamespaceMarker { } }
namespace GameUtilRepository.Components { internal static class NamespaceMarker { } }
namespace JalleLix.SMQTypes { internal static class NamespaceMarker { } }
