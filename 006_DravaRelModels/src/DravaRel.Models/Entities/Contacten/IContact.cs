/*
 * Contract for contact items: an Afkorting, conversion to a Contact, and a ToString method.
 */
namespace DravaRel.Models.Entities.Contacten
{
    public interface IContact
    {
        string Afkorting { get; }

        Contact ToContact();

        new string ToString();
    }
}
