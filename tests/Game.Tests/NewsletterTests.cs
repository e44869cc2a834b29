/*
 * Drives the newsletter signup against a local SubscribeService, whose address reaches the
 * MailChimp component through the MAILCHIMP_ENDPOINT environment variable, and checks the response
 * codes and the Kazakhstan unlock. FreePort picks the service's port, and Subscribe waits for the
 * completion callback before it reads MCResponse. The single test runs its three signups in a
 * fixed order because they share the component, the unlock flag and the service.
 */
using System.Net;
using System.Net.Sockets;
using Evdarel.Integrations;
using NewsletterService;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NewsletterTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port. The probe is stopped at
        /// once so that the service can bind the same number.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static MailChimpResponse Subscribe(MailChimp mailChimp, string email)
        {
            // The callback sets this flag when the signup completes. Frames.RunUntil must return
            // true before the test goes on, and only then is MCResponse read.
            bool answered = false;
            mailChimp.Subscribe("Ada", "Lovelace", email, () => answered = true);
            Assert.True(Frames.RunUntil(() => answered));
            return mailChimp.MCResponse;
        }

        [Fact]
        public void SigningUpUnlocksKazakhstanOnceAndAFailingServiceGivesTheGenericError()
        {
            Frames.NewDataFolder();
            EngineLoop.Clear();
            UnlockManager.Instance.unlockedKazakhstan = false;
            var mailChimp = new GameObject("Newsletter").AddComponent<MailChimp>();
            var service = new SubscribeService(FreePort());
            System.Environment.SetEnvironmentVariable("MAILCHIMP_ENDPOINT", service.Endpoint);
            try
            {
                Assert.Equal(MailChimpResponse.ResponseCode.OK, Subscribe(mailChimp, "ada@example.org").Code);
                Assert.True(UnlockManager.Instance.IsAllianceUnlocked(Models.UsedAlliances.AllianceName.Kazakhstan));

                Assert.Equal(MailChimpResponse.ResponseCode.AlreadySubscribed, Subscribe(mailChimp, "ada@example.org").Code);
                Assert.True(UnlockManager.Instance.unlockedKazakhstan);

                // With the service disposed, the third signup cannot reach it. It must give
                // ServerError with the lowercased generic text and leave the flag false, which was
                // reset just above.
                service.Dispose();
                UnlockManager.Instance.unlockedKazakhstan = false;
                var failed = Subscribe(mailChimp, "grace@example.org");
                Assert.Equal(MailChimpResponse.ResponseCode.ServerError, failed.Code);
                Assert.Equal(Localization.LocalizationManager.getLocalizedString("MC_API_Error_Generic", "---").ToLower(), failed.Message);
                Assert.False(UnlockManager.Instance.unlockedKazakhstan);
            }
            finally
            {
                // This runs even when an assertion fails, so the service is released and no later
                // test reads the endpoint variable.
                service.Dispose();
                System.Environment.SetEnvironmentVariable("MAILCHIMP_ENDPOINT", null);
            }
        }
    }
}
