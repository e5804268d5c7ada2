using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using CMS.DataEngine;
using VelbeTo.Core;
using VelbeTo.Core.Enums;
using VelbeTo.Core.Utilities;
using Xunit;

namespace VelbeTo.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void EncryptionRoundTripsWithTheGlobalKeyAndWithTheSiteKeyAndFailsWithAnotherKey()
        {
            string global = CryptoHelper.GetGlobalBaseKey();
            string siteKey = CryptoHelper.GenerateHash("site licence line");

            string plain = "{\"Action\":\"getversion\"}";
            Assert.Equal(plain, CryptoHelper.Decrypt(CryptoHelper.Encrypt(plain, global), global));
            string forSite = CryptoHelper.Encrypt(plain, global + siteKey);
            Assert.Equal(plain, CryptoHelper.Decrypt(forSite, global + siteKey));
            Assert.ThrowsAny<CryptographicException>(() => CryptoHelper.Decrypt(forSite, global));
        }

        [Fact]
        public void CompressionRoundTrips()
        {
            string text = new string('x', 5000) + "ünïcode";
            string packed = CompressionHelper.Compress(text);
            Assert.True(packed.Length < text.Length);
            Assert.Equal(text, CompressionHelper.Decompress(packed));
        }

        [Fact]
        public void CompareProfileSurvivesJsonAndHashesByContent()
        {
            var profile = new CompareProfile();
            profile.SetSearchTerms("alpha beta");
            profile.ObjectFilterOption = CompareProfile.FilterOptions.IncludeOnlyListed;

            CompareProfile copy = Utils.GetCompareProfileFromJson(profile.ToJsonString());

            Assert.Equal(profile.ToHash(), copy.ToHash());
            Assert.Equal(new[] { "alpha", "beta" }, copy.SearchTerms);
            copy.SetSearchTerms("gamma");
            Assert.NotEqual(profile.ToHash(), copy.ToHash());
        }

        [Theory]
        [InlineData(512L, "512.00B")]
        [InlineData(2048L, "2.00KB")]
        [InlineData(3L * 1024 * 1024 + 1, "3.00MB")]
        public void FileSizesFormatWithTheLowerCaseFormatTheCallersUse(long size, string expected)
        {
            Assert.Equal(expected, string.Format(new FileSizeFormatProvider(), "{0:fs}", size));
        }

        [Fact]
        public void ANullItemWithoutTheFileSizeFormatIsWrittenEmpty()
        {
            Assert.Equal("|2.00KB", string.Format(new FileSizeFormatProvider(), "{0}|{1:fs}", null, 2048L));
        }

        [Fact]
        public void AVersionOfTwoPartsSurvivesJson()
        {
            var serializer = new JavaScriptSerializer();
            serializer.RegisterConverters(new[] { new VersionConverter() });
            Assert.Equal(new Version(12, 0), serializer.Deserialize<Version>(serializer.Serialize(new Version(12, 0))));
        }

        [Fact]
        public void AclPermissionNumbersReadAsTheirNames()
        {
            Assert.Equal("Allowed=Read, Create, Delete Forbidden=ModifyPermissions", NodePermissionsUtility.ProcessAclItemText("Allowed=13 Denied=64"));
        }

        [Fact]
        public void ParametersBecomeAFlatJsonObject()
        {
            Assert.Equal(@"{""serial"" : ""AB-1""}", JsonUtility.ConvertToJson(new NameValueCollection { { "serial", "AB-1" } }));
        }

        [Fact]
        public void APostWithAContentTypeHeaderReachesTheAgent()
        {
            string body = CryptoHelper.Encrypt("{\"Action\":\"GetVersion\"}", CryptoHelper.GetGlobalBaseKey());
            var response = HttpWebRequestUtility.Post(ExampleSites.SiteA + "/" + ToolkitServices.ToolkitServicesPath, body, additionalHeaders: new NameValueCollection { { "Content-Type", "text/plain" } });
            Assert.Contains("Value", CryptoHelper.Decrypt(HttpWebRequestUtility.GetDataFromResponse(response), CryptoHelper.GetGlobalBaseKey()));
        }

        [Theory]
        [InlineData("otherfile", ToolkitObjectType.File)]
        [InlineData("TR", ToolkitObjectType.DatabaseObject)]
        [InlineData("cms.document.cms.root", ToolkitObjectType.KenticoPage)]
        [InlineData("customtableitem.velbeto.table", ToolkitObjectType.KenticoCustomTableItem)]
        [InlineData("cms.user", ToolkitObjectType.KenticoObject)]
        public void ObjectTypesMapToToolkitObjectTypes(string type, ToolkitObjectType expected)
        {
            Assert.Equal(expected, EnumsHelper.GetToolkitObjectType(type));
        }

        [Fact]
        public void AnEncryptedSettingIsStoredEncryptedAndReadBackPlain()
        {
            SettingsUtility.SetEncryptedSettingKey("VelbeToTestSecret", "Serial-1234");

            string stored = SettingsKeyInfoProvider.GetValue("VelbeToTestSecret");
            Assert.NotEqual("Serial-1234", stored);
            Assert.Equal("Serial-1234", SettingsUtility.GetEncryptedSettingKey("VelbeToTestSecret"));
        }
    }
}
