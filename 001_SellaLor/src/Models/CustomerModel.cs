/*
 * Holds a customer's profile fields and turns the base64 photo strings it receives into
 * ImageSource values for display. Each of the five image getters splits its ...PhotoName string as
 * a data URI, decodes the payload and wraps the bytes in a stream factory; any failure is logged
 * to the console and yields null. Nothing is cached, so every read decodes again.
 */
using System;
using Xamarin.Forms;
using System.IO;

namespace SellaLor.Models
{
    public class CustomerModel
    {
        /// <summary>
        /// Raw photo bytes; the UserProfile getter does not use this array and reads
        /// UserProfilePhotoName instead.
        /// </summary>
        public byte[] UserProfilePhoto { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string NRC { get; set; }
        public string Address { get; set; }
        public long StateID { get; set; }
        public long TownShipID { get; set; }
        public long LocationID { get; set; }
        public long MaritalStatus { get; set; }
        public int NumberOfChildren { get; set; }
        public DateTime? DOB { get; set; }
        public Boolean Gender { get; set; }
        public string FatherName { get; set; }
        public int HighestEudcation { get; set; }
        public Boolean Employment { get; set; }
        public Boolean OwnCar { get; set; }
        public Boolean OwnHouse { get; set; }
        /// <summary>
        /// Despite the Name suffix, these five strings must hold data-URI style text such as
        /// "data:image/jpeg;base64,PAYLOAD" for the matching getters to produce an image.
        /// </summary>
        public string UserProfilePhotoName { get; set; }
        public string FrontNrcPhotoName { get; set; }
        public string BackNrcPhotoName { get; set; }
        public string SelcaNrcPhotoName { get; set; }
        public string HouseholdPhotoName { get; set; }
        public string statename { get; set; }
        public string townshipname { get; set; }

        public ImageSource UserProfile {
            get {
                try {
                    // Takes the part after the first ';', then the part after the first ',' within
                    // it, as the base64 payload. A null string, a missing separator or invalid
                    // base64 throws, and the catch returns null.
                    String base64 = UserProfilePhotoName.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    // Each invocation of the factory opens a new MemoryStream over the one decoded
                    // array, so the source can be reread.
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        /// <summary>
        /// Same decoding and failure rules as UserProfile, applied to HouseholdPhotoName; the three
        /// NRC photo getters below repeat the pattern with their own strings.
        /// </summary>
        public ImageSource Household {
            get {
                try {
                    String base64 = HouseholdPhotoName.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        public ImageSource FrontNrcPhoto {
            get {
                try {
                    String base64 = FrontNrcPhotoName.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        public ImageSource BackNrcPhoto {
            get {
                try {
                    String base64 = BackNrcPhotoName.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch(Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        public ImageSource SelcaNrcPhoto {
            get {
                try {
                    String base64 = SelcaNrcPhotoName.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch(Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
    }
}
