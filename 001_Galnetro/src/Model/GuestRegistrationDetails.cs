/*
 * Guest contact details stored as an SQLite row through IEntity; the registration service reads
 * them and passes them into each station view model it creates.
 */
using SQLite;
using Bradelin.Mobile.Core.Storage;

namespace Galnetro.Model
{
    public class GuestRegistrationDetails : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string GuestName { get; set; }
        public string GuestPhone { get; set; }
        public string GuestAddress { get; set; }
        public string GuestEmail { get; set; }
        public string GuestLastName { get; set; }
        public string GuestNotes { get; set; }
        public bool RememberDetails { get; set; }
    }
}
