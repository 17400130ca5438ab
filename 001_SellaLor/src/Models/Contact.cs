/*
 * Simple contact record whose constructor sets name, email and image source in one step; all three
 * remain settable afterwards.
 */
namespace SellaLor.Models
{
    public class Contact
    {
        public Contact(string name, string email, string imageSource)
        {
            Name = name;
            Email = email;
            ImageSource = imageSource;
        }

        public string Name { get; set; }
        public string Email { get; set; }
        public string ImageSource { get; set; }
    }
}
