/*
 * Holds the Prenom, Nom and UserName values from one matrix row.
 */
namespace RespMatrice
{
    public class User
    {
        public string Prenom { get; set; }
        public string Nom { get; set; }
        public string UserName { get; set; }
    }
}
