// Stand-in for the BusinessObjects Enterprise platform: namespaces that the personalization pages import and whose
// types they do not call.
namespace BOsE.JSP.Localization { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebUtil.clientaction.ajax.components { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebUtil.RepositoryDataProvider { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.WebReports.Controllers { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.LanguageTools { internal class NamespaceMarker { } }
namespace BusinessObjects.Enterprise.LanguageTools.Locales { internal class NamespaceMarker { } }
namespace BusinessObjects.Locale { internal class NamespaceMarker { } }
