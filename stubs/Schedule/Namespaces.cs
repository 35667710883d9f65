// Stand-in for the BusinessObjects Enterprise platform: namespaces that the prompts step imports and whose types it
// does not call.
namespace BusinessObjects.Enterprise.Desktop.ClientAction { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.ClientAction.Excel { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.ClientAction.Word { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.ClientAction.Pdf { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.ClientAction.Powerpoint { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.ClientAction.XML { internal class NamespaceMarker { } }
