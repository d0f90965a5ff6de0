// Namespace of the connector management interface; no type of it is used.
namespace TiConnector.Communication.Management
{
}
