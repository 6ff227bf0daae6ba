/*
 * Maps "Users" rows holding login name, display name, token, company details, logo and signature
 * paths, and a link to a Settings row. Password, Role, LastLoginDate, EngineerRelation and PartyId
 * are NotMapped, so they live only on the in-memory object; HasClaim checks Role.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("Users")]
    public class User : IBaseEntity
    {
        public User() { }

        [Key]
        public int Id { get; set; }
        public string Username { get; set; }

        [NotMapped]
        public string Password { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyZipcode { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyLogoPath { get; set; }
        public string SignaturePath { get; set; }

        [ForeignKey(nameof(SettingsId))]
        public Settings Settings { get; set; }
        public int SettingsId { get; set; }

        [NotMapped]
        public string Role { get; set; }
        [NotMapped]
        public DateTime LastLoginDate { get; set; }
        [NotMapped]
        public string EngineerRelation { get; set; }
        [NotMapped]
        public string PartyId { get; set; }
        /// <summary>
        /// Returns true if Role equals the name of any passed UserType, compared case-sensitively;
        /// a null Role or no arguments gives false. Example: Role "dealer" with (enduser, dealer)
        /// is true, while Role "Dealer" is false.
        /// </summary>
        public bool HasClaim(params UserType[] claims)
        {
            bool result = false;
            if (Role != null)
                foreach (UserType uType in claims)
                {
                    result = result || Role.Equals(uType.ToString());
                }
            return result;
        }
    }
}
