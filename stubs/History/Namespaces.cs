// Stand-in for the BusinessObjects Enterprise platform: namespaces that the history pages import and whose types
// they do not call.
namespace BusinessObjects.Enterprise.WebUtil.components.model { internal class NamespaceMarker { } }
namespace CrystalDecisions.Enterprise.Localization { internal class NamespaceMarker { } }
