/*
 * Exercises notification payloads typed by their "kind" field, password encryption round trips,
 * MD5 hex hashing, extension-to-MIME lookup and email validation. Each test states behaviour
 * through fixed inputs, including the null results expected for input the code cannot use.
 */
using Newtonsoft.Json;
using WelvaDex.Core.Utils.Cryptography;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Core.Utils.Helpers;
using WelvaDex.Core.Utils.Notifications.Converters;
using WelvaDex.Core.Utils.Notifications.Data;
using Xunit;

namespace WelvaDex.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void NotificationDataIsTypedByItsKind()
        {
            var converter = new TalsaVexDataConverter();
            // Kind 1 yields a message-in-topic payload that carries its messageId, and kind 2
            // yields an invite payload.
            var message = JsonConvert.DeserializeObject<TalsaVexData>("{\"kind\":1,\"topicId\":4,\"groupId\":2,\"messageId\":9}", converter);
            Assert.Equal(9, Assert.IsType<MessageInTopicTalsaVexData>(message).MessageId);
            Assert.IsType<InviteInTopicTalsaVexData>(JsonConvert.DeserializeObject<TalsaVexData>("{\"kind\":2,\"topicId\":4}", converter));
            // An unknown kind, a missing kind or whitespace-only serialized text each give null
            // instead of an exception.
            Assert.Null(JsonConvert.DeserializeObject<TalsaVexData>("{\"kind\":3,\"topicId\":4}", converter));
            Assert.Null(JsonConvert.DeserializeObject<TalsaVexData>("{\"topicId\":4}", converter));
            Assert.Null(TalsaVexData.FromSerializedValue(" "));
        }

        [Fact]
        public void SecuredPasswordRoundTripsAndRejectsForeignText()
        {
            var secured = SecuredPassword.Crypt("{\"password\":\"s3cret\"}");
            // The encrypted text must not contain the plaintext, yet decrypting it restores the
            // exact original string.
            Assert.DoesNotContain("s3cret", secured);
            Assert.Equal("{\"password\":\"s3cret\"}", SecuredPassword.Decrypt(secured));
            // Text not produced by Crypt decrypts to null rather than throwing.
            Assert.Null(SecuredPassword.Decrypt("not a secured text"));
        }

        [Fact]
        public void GravatarHashIsHexMd5()
        {
            // The hash is expected as 32 lowercase hexadecimal characters.
            Assert.Equal("0bc83cb571cd1c50ba6f3e8a78ef1346", MD5Core.GetHashString("myemailaddress@example.com"));
        }

        [Fact]
        public void MimeTypeFollowsTheExtension()
        {
            // Extension lookup ignores case, and an unknown extension falls back to
            // application/octet-stream.
            Assert.Equal("image/jpeg", MimeTypes.GetMimeTypeForExtension(".JPG"));
            Assert.Equal("application/octet-stream", MimeTypes.GetMimeTypeForExtension(".xyz"));
            // Image checks accept a PNG type, which video checks reject.
            Assert.True(MimeTypes.IsImageTypeMime("image/png"));
            Assert.False(MimeTypes.IsVideoTypeMime("image/png"));
        }

        [Fact]
        public void EmailValidatorNeedsADomainWithADot()
        {
            // Mixed case passes, but a domain with no dot fails, and so does text with a space and
            // no @.
            Assert.True(EmailValidator.IsValid("Ann.Lee@Example.org"));
            Assert.False(EmailValidator.IsValid("ann@example"));
            Assert.False(EmailValidator.IsValid("ann example.org"));
        }
    }
}
