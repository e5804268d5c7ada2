/*
 * Unit checks of the core helpers, each test calling one helper and asserting on its output:
 * encryption and compression round trips, compare profiles and their hashes, XML and ACL text
 * conversion, size formatting, JSON conversion, object-type mapping, error classification and
 * encrypted settings. Most run in process. The POST test reaches site A's running agent over HTTP.
 * The settings test writes to the shared settings store, one reason the assembly turns off
 * parallel test runs.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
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
            // Any hashed text serves as a site key here; it only has to differ from the global
            // key.
            string siteKey = CryptoHelper.GenerateHash("site licence line");

            string plain = "{\"Action\":\"getversion\"}";
            Assert.Equal(plain, CryptoHelper.Decrypt(CryptoHelper.Encrypt(plain, global), global));
            // The site key is appended to the global key, so a site reply needs both; decrypting
            // it with the global key alone must raise a CryptographicException rather than return
            // wrong text.
            string forSite = CryptoHelper.Encrypt(plain, global + siteKey);
            Assert.Equal(plain, CryptoHelper.Decrypt(forSite, global + siteKey));
            Assert.ThrowsAny<CryptographicException>(() => CryptoHelper.Decrypt(forSite, global));
        }

        [Fact]
        public void CompressionRoundTrips()
        {
            // The 5000 repeated characters make the input compressible, so the packed form must be
            // shorter; the non-ASCII tail checks that such characters come back unchanged.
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

            // The copy goes through ToJsonString and back, so equal hashes show the hash follows
            // the profile's values, not the instance; changing the terms afterwards must change
            // it.
            CompareProfile copy = Utils.GetCompareProfileFromJson(profile.ToJsonString());

            Assert.Equal(profile.ToHash(), copy.ToHash());
            // The space splits "alpha beta" into two terms.
            Assert.Equal(new[] { "alpha", "beta" }, copy.SearchTerms);
            copy.SetSearchTerms("gamma");
            Assert.NotEqual(profile.ToHash(), copy.ToHash());
        }

        [Fact]
        public void IgnoringCreateDifferencesHashesACreateAndACreateOrAlterOfOneProcedureAlike()
        {
            // Both rows agree in every column but Code, so with IgnoreDatabaseCreateDiffs set the
            // hashes can only match if the CREATE versus CREATE OR ALTER difference is left out of
            // the hash.
            var table = new DataTable();
            foreach (string column in new[] { "ObjectType", "Name", "FullName", "ParentName", "LastModified", "Code" }) table.Columns.Add(column);
            table.Rows.Add("P", "GetOne", "dbo.GetOne", "dbo", "", "CREATE PROCEDURE GetOne AS SELECT 1");
            table.Rows.Add("P", "GetOne", "dbo.GetOne", "dbo", "", "CREATE OR ALTER PROCEDURE GetOne AS SELECT 1");
            var profile = new CompareProfile { IgnoreDatabaseCreateDiffs = true };
            using (var reader = table.CreateDataReader())
            {
                // Each CompareObjectDatabaseInfo is built from the reader's current row, so Read
                // must come before each of the two.
                reader.Read();
                string create = new CompareObjectDatabaseInfo(reader, profile).Hash;
                reader.Read();
                Assert.Equal(create, new CompareObjectDatabaseInfo(reader, profile).Hash);
            }
        }

        [Fact]
        public void CustomTableItemDataKeepsTheFieldListOfEachForm()
        {
            // Two form-info elements of different object types; each must give its own
            // FormFieldNames property, keyed by its object-type, rather than one list for both.
            string xml = "<data><form-info object-type=\"faq.one\"><form-field-info object-property=\"Question\" is-lookup=\"false\"><value lang=\"en\">Why?</value></form-field-info></form-info>"
                + "<form-info object-type=\"faq.two\"><form-field-info object-property=\"Answer\" is-lookup=\"false\"><value lang=\"en\">Because.</value></form-field-info></form-info></data>";
            var keys = Utils.ConvertXmlIntoProperties(DataSnapshot.CUSTOMTABLE_ITEMDATA, xml, new CompareProfile()).Select(p => p.Key).ToList();
            Assert.Contains("faq.one.FormFieldNames", keys);
            Assert.Contains("faq.two.FormFieldNames", keys);
        }

        [Fact]
        public void TheRootUrlOfARequestToTheSiteRootKeepsItsSlashes()
        {
            // The request path is only the root slash; the expected URL keeps scheme, host and
            // port and drops the trailing slash.
            var context = new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1:8081/", string.Empty), new HttpResponse(null));
            Assert.Equal("http://127.0.0.1:8081", Utils.GetRootApplicationUrl(context));
        }

        /// <summary>
        /// Worked case: 3 MB plus one byte is 3145729 bytes, 3.00000095 MB, which rounds to 3.00MB
        /// at two decimals.
        /// </summary>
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
            // The null argument has no format string yet still passes through the provider; it
            // must come out empty, leaving only the separator before 2.00KB.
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
            // The numbers after Allowed and Denied must come out as permission names, and Denied
            // is written as Forbidden.
            Assert.Equal("Allowed=Read, Create, Delete Forbidden=ModifyPermissions", NodePermissionsUtility.ProcessAclItemText("Allowed=13 Denied=64"));
        }

        [Fact]
        public void ParametersBecomeAFlatJsonObject()
        {
            // The expected text has a space on each side of the colon.
            Assert.Equal(@"{""serial"" : ""AB-1""}", JsonUtility.ConvertToJson(new NameValueCollection { { "serial", "AB-1" } }));
        }

        [Fact]
        public void APostWithAContentTypeHeaderReachesTheAgent()
        {
            // This test needs site A running; its reply is decrypted with the same global key used
            // for the body.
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
            // Cases: TR maps to a database object, cms.document.* to a page, customtableitem.* to
            // a custom table item, cms.user to KenticoObject and otherfile to File.
            Assert.Equal(expected, EnumsHelper.GetToolkitObjectType(type));
        }

        [Fact]
        public void AnErrorPayloadNotYetClassifiedIsClassifiedByItsOwnText()
        {
            var error = new ErrorInfo();
            // ErrorCode 0 with Initialized false marks a payload not yet classified;
            // LoadPossibleJson must then derive the code from OriginalErrorText and keep that
            // text.
            error.LoadPossibleJson("{\"Component\":4,\"ErrorCode\":0,\"IsCriticalError\":false,\"Initialized\":false,\"OriginalErrorText\":\"The operation has timed out\"}");

            Assert.Equal(ErrorCode.OperationHasTimedOut, error.ErrorCode);
            Assert.Equal("The operation has timed out", error.OriginalErrorText);
        }

        [Fact]
        public void AnEncryptedSettingIsStoredEncryptedAndReadBackPlain()
        {
            // The raw value in the settings store must differ from the plain text, while
            // GetEncryptedSettingKey returns the plain text again.
            SettingsUtility.SetEncryptedSettingKey("VelbeToTestSecret", "Serial-1234");

            string stored = SettingsKeyInfoProvider.GetValue("VelbeToTestSecret");
            Assert.NotEqual("Serial-1234", stored);
            Assert.Equal("Serial-1234", SettingsUtility.GetEncryptedSettingKey("VelbeToTestSecret"));
        }
    }
}
