/*
 * Holds login credentials set by the constructor. IngelogdBlijven is read-only and stays true,
 * since nothing in the class assigns its backing field again.
 */
namespace Magister.Api.Service.Dto
{
    public class CredentialsDto
    {
        public CredentialsDto(string gebruikersnaam, string wachtwoord)
        {
            Gebruikersnaam = gebruikersnaam;
            Wachtwoord = wachtwoord;
        }

        private bool _ingelogdBlijven = true;
        public string Gebruikersnaam { get; set; }
        public string Wachtwoord { get; set; }

        public bool IngelogdBlijven => _ingelogdBlijven;
    }
}
