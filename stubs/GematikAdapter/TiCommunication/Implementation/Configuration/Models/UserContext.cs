// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the user a
// request is made for.
namespace GematikAdapter.TiCommunication.Implementation.Configuration.Models;

public class UserContext
{
    public string UserId { get; set; }

    public string WorkplaceId { get; set; }

    public string MandantId { get; set; }
}
