/*
 * One unit in an organization tree. A null ParentId marks a root, and ParentId backs the Parent
 * navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelvaNo.Example.Entities
{
    [Table("OrganizationStructure")]
    public class OrganizationStructure
    {
        public long OrganizationStructureId { get; set; }

        public long? ParentId { get; set; }

        /// <summary>
        /// Commit rejects an entity without a Name by throwing DbEntityValidationException, as the
        /// tests check.
        /// </summary>
        [Required]
        public string Name { get; set; }

        [ForeignKey("ParentId")]
        public virtual OrganizationStructure Parent { get; set; }
    }
}
