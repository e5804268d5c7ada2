/*
 * Rewrites an ACL item text so that the numeric permission masks after "Allowed=" and "Denied="
 * become readable permission names. ProcessAclItemText first renames "Denied=" to "Forbidden=".
 * ReplacePermissionNumbersWithText then finds every number after either prefix and converts each
 * distinct number once through GetPermissionTextForPermissionNumber. The converted text is
 * substituted back into the string. Each flag is tested by treating the NodePermissionsEnum value
 * as a bit position in the mask.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CMS.DocumentEngine;

namespace VelbeTo.Core.Utilities {
    public static class NodePermissionsUtility {
        /// <summary>
        /// Mask that is shown as "Full control" instead of as a list of separate permission names.
        /// </summary>
        public const int NodePermissionsFullControl = 127;
        public const string NodePermissionsAllowedText = "Allowed=";
        public const string NodePermissionsDeniedText = "Denied=";

        /// <summary>
        ///     Returns an AclItemInfo string with all permission numbers replaced with their string representation.
        /// </summary>
        /// <param name="aclItemInfoText">The AclItemInfo string.</param>
        public static string ProcessAclItemText(string aclItemInfoText) {
            // Renaming first lets one regex cover both prefixes, and "Forbidden=" is the form the
            // output keeps.
            aclItemInfoText = ReplacePermissionNumbersWithText(aclItemInfoText.Replace(NodePermissionsDeniedText, "Forbidden="), NodePermissionsAllowedText);

            return aclItemInfoText
                .Replace("NodePermissionsAllowedText", "Allowed=");
        }

        private static string ReplacePermissionNumbersWithText(string resultString, string findString) {
            // Group 2 holds the digits, so only non-negative numbers match.
            var regex = new Regex("(" + findString + @"|Forbidden=)(\d+)");
            var allowedMatches = regex.Matches(resultString);

            if (allowedMatches.Count > 0) {
                var permissionNumbers = new List<int>();

                for (int i = 0; i < allowedMatches.Count; i++) {
                    var allowedPermissionMatch = allowedMatches[i];
                    // Digits beyond the int range make int.Parse throw.
                    var permissionNumber = int.Parse(allowedPermissionMatch.Groups[2].Value);

                    // Each distinct number is converted only once, because one string Replace
                    // already updates all of its occurrences.
                    if (!permissionNumbers.Any(i2 => i2 == permissionNumber)) {
                        permissionNumbers.Add(permissionNumber);
                    }
                }

                // Longer numbers go first so that replacing "Allowed=1" cannot rewrite the front
                // of "Allowed=12" and leave a trailing "2".
                var distinctPermissionNumbers = permissionNumbers.OrderByDescending(i => i.ToString().Length);

                foreach (var permissionNumber in distinctPermissionNumbers) {
                    var permissionText = GetPermissionTextForPermissionNumber(permissionNumber);

                    resultString = resultString.Replace(findString + permissionNumber.ToString(), findString + permissionText);
                    // The same number can appear under both prefixes, so both forms are replaced.
                    resultString = resultString.Replace("Forbidden=" + permissionNumber.ToString(), "Forbidden=" + permissionText);
                }

                // Drops entries whose text is literally "None", removing the prefix along with
                // them.
                resultString = resultString.Replace("Allowed=None", string.Empty);
                resultString = resultString.Replace("Forbidden=None", string.Empty);
            }

            return resultString;
        }

        private static string GetPermissionTextForPermissionNumber(int permissionNumber) {
            // Checked before the bit tests, so this mask never reaches the name list.
            if (permissionNumber == NodePermissionsFullControl) {
                return "Full control";
            }

            var permissionTextList = new List<string>();

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.Read)) {
                permissionTextList.Add("Read");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.Modify)) {
                permissionTextList.Add("Modify");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.Create)) {
                permissionTextList.Add("Create");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.Delete)) {
                permissionTextList.Add("Delete");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.Destroy)) {
                permissionTextList.Add("Destroy");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.ExploreTree)) {
                permissionTextList.Add("ExploreTree");
            }

            if (IsPermissionNumberIncludedInOtherPermissionNumber(permissionNumber, NodePermissionsEnum.ModifyPermissions)) {
                permissionTextList.Add("ModifyPermissions");
            }

            // A mask with none of the tested bits set, such as 0, yields an empty string and
            // leaves a bare prefix in the output.
            return string.Join(", ", permissionTextList.ToArray());
        }

        private static bool IsPermissionNumberIncludedInOtherPermissionNumber(int permissionNumber, NodePermissionsEnum nodePermissionsEnum) {
            // Shifting by the enum value moves that bit to position 0, and an odd result means it
            // is set. For example, 5 (binary 101) with value 2 gives 5 >> 2 = 1, which is odd, so
            // the permission is included.
            return (permissionNumber >> System.Convert.ToInt32(nodePermissionsEnum)) % 2 == 1;
        }
    }
}
