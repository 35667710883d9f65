// Stand-in for the BusinessObjects Enterprise platform: namespaces that the delivery-rule pages import and whose types
// they do not call.
namespace BusinessObjects.Enterprise.WebUtil.components.model { internal class DeliveryNamespaceMarker { } }
