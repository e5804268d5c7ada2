/*
 * Enumerates kinds of toolkit objects numbered from 1, so an unassigned value (0) matches no
 * member.
 */
namespace VelbeTo.Core.Enums
{
    public enum ToolkitObjectType
    {
        KenticoObject = 1,
        KenticoCustomTableItem = 2,
        KenticoPage = 3,
        DatabaseObject = 4,
        File = 5,
        KenticoPortalFile = 6,
        KenticoSettingFile = 7,
        KenticoSubObject = 8,
        DigitalAsset = 9,
        KenticoFile = 10
    }
}
