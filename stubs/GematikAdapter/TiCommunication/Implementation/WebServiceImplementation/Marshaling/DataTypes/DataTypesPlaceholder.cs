// Stand-in for the outside TI adapter library GematikAdapter (not the real library): callers only
// import this namespace and use none of its types, so it holds just this placeholder.
namespace GematikAdapter.TiCommunication.Implementation.WebServiceImplementation.Marshaling.DataTypes;

internal static class DataTypesPlaceholder
{
}
