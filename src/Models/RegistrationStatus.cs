/*
 * The states a registration can take; Registered is the only one.
 */
namespace MimeTor.Models
{
    public enum RegistrationStatus
    {
        Registered
    }
}
