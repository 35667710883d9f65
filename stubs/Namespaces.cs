// Stand-in for the BusinessObjects Enterprise platform: namespaces that the code imports and whose types it
// does not call.
namespace BusinessObjects.Enterprise.ActionLabels { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.PluginManager { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.PluginHelper { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Sdk { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Sdk.Plugin.Desktop.Infoview { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.Desktop.WebIntelligence { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebUtil.branding { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebUtil.cache { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebUtil.io { internal class NamespaceMarker { } }
namespace BusinessObjects.Webcontrols.util { internal class NamespaceMarker { } }
namespace BusinessObjects.Components.Explorer.Model.Impl { internal class NamespaceMarker { } }
namespace BusinessObjects.Components.Explorer.Model.Sdk { internal class NamespaceMarker { } }
namespace CrystalDecisions.Enterprise.Framework { internal class NamespaceMarker { } }
namespace CrystalDecisions.Enterprise.Utils { internal class NamespaceMarker { } }
namespace BusinessObjects.CELIB { internal class NamespaceMarker { } }
