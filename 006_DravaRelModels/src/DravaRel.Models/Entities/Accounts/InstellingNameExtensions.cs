using System.Runtime.Serialization;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Extensions voor de <see cref="InstellingName" /> class.
    /// </summary>
    public static class InstellingNameExtensions
    {
        /// <summary>
        /// Geeft de enum member naam terug van een <see cref="InstellingName" />.
        /// </summary>
        /// <param name="name">The system-wide property name.</param>
        /// <returns>
        /// <see cref="string" />.
        /// </returns>
        public static string GetEnumMemberName(this InstellingName name)
        {
            // Every member must carry an EnumMember attribute: an undeclared value finds no field,
            // and a member without the attribute gives an empty array.
            var enumMemberAttr = (EnumMemberAttribute[])typeof(InstellingName).GetField(name.ToString()).GetCustomAttributes(typeof(EnumMemberAttribute), true);

            return enumMemberAttr[0].Value;
        }
    }
}
