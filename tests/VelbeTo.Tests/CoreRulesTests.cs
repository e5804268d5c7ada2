using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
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

        [Fact]
        public void IgnoringCreateDifferencesHashesACreateAndACreateOrAlterOfOneProcedureAlike()
        {
            var table = new DataTable();
            foreach (string column in new[] { "ObjectType", "Name", "FullName", "ParentName", "LastModified", "Code" }) table.Columns.Add(column);
            table.Rows.Add("P", "GetOne", "dbo.GetOne", "dbo", "", "CREATE PROCEDURE GetOne AS SELECT 1");
            table.Rows.Add("P", "GetOne", "dbo.GetOne", "dbo", "", "CREATE OR ALTER PROCEDURE GetOne AS SELECT 1");
            var profile = new CompareProfile { IgnoreDatabaseCreateDiffs = true };
            using (var reader = table.CreateDataReader())
            {
                reader.Read();
                string create = new CompareObjectDatabaseInfo(reader, profile).Hash;
                reader.Read();
                Assert.Equal(create, new CompareObjectDatabaseInfo(reader, profile).Hash);
            }
        }

        [Fact]
        public void CustomTableItemDataKeepsTheFieldListOfEachForm()
        {
            string xml = "<data><form-info object-type=\"faq.one\"><form-field-info object-property=\"Question\" is-lookup=\"false\"><value lang=\"en\">Why?</value></form-field-info></form-info>"
                + "<form-info object-type=\"faq.two\"><form-field-info object-property=\"Answer\" is-lookup=\"false\"><value lang=\"en\">Because.</value></form-field-info></form-info></data>";
            var keys = Utils.ConvertXmlIntoProperties(DataSnapshot.CUSTOMTABLE_ITEMDATA, xml, new CompareProfile()).Select(p => p.Key).ToList();
            Assert.Contains("faq.one.FormFieldNames", keys);
            Assert.Contains("faq.two.FormFieldNames", keys);
        }

        [Fact]
        public void TheRootUrlOfARequestToTheSiteRootKeepsItsSlashes()
        {
            var context = new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1:8081/", string.Empty), new HttpResponse(null));
            Assert.Equal("http://127.0.0.1:8081", Utils.GetRootApplicationUrl(context));
        }

        [Theory]
        [InlineData(512L, "512.00B")]
        [InlineData(2048L, "2.00KB")]
        [InlineData(3L * 1024 * 1024 + 1, "3.00MB")]
        public void FileSizesFormatWithTheLowerCaseFormatTheCallersUse(long size, string expected)
        {
            Assert.Equal(expected, string.Format(new FileSizeFormatProvider(), "{0:fs}", size));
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
        public void AnErrorPayloadNotYetClassifiedIsClassifiedByItsOwnText()
        {
            var error = new ErrorInfo();
            error.LoadPossibleJson("{\"Component\":4,\"ErrorCode\":0,\"IsCriticalError\":false,\"Initialized\":false,\"OriginalErrorText\":\"The operation has timed out\"}");

            Assert.Equal(ErrorCode.OperationHasTimedOut, error.ErrorCode);
            Assert.Equal("The operation has timed out", error.OriginalErrorText);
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
