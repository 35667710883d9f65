// Stand-in for the BusinessObjects Enterprise platform: namespaces that the Desktop Intelligence open actions import
// and whose types they do not call.
namespace BusinessObjects.Components.Explorer.UI { internal class DeskiNamespaceMarker { } }
