/*
 * Runs the card module's container and PIN jobs through the shared card fixture. The card
 * collection keeps these tests from running alongside other card tests, and because xUnit builds a
 * new instance per test, each test gets a freshly inserted card. Each job's printed output is
 * checked for messages and, by counting lines shaped like listing rows, for how many containers
 * are left. Import and delete print the listing after they run, so their output alone shows the
 * card's state.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Xunit;

namespace ObleZo.Tests
{
    /// <summary>The card module's jobs: listcontainers, importpkcs12, deletecontainer, pinchange,
    /// propagatedefault, on a fresh virtual card (PIN 123456) with PKCS#12 files made by openssl.</summary>
    [Collection("card")]
    public class ContainerTests
    {
        readonly CardFixture f;

        public ContainerTests(CardFixture f)
        {
            this.f = f;
            f.InsertCard();
        }

        /// <summary>
        /// Builds an importpkcs12 call on reader 0 with the fixture's PKCS#12 file for who, the
        /// file password and pin, then appends more, e.g. -create -containername work.
        /// </summary>
        string Import(string who, string pin, params string[] more)
        {
            string[] args = { "importpkcs12", "-reader", "0", "-pkcs12file", f.P12(who), "-pkcs12pwd", "secret", "-pin", pin };
            string[] all = new string[args.Length + more.Length];
            args.CopyTo(all, 0);
            more.CopyTo(all, args.Length);
            return f.Run(all);
        }

        /// <summary>
        /// Counts listing rows: optional spaces, an index, an optional * for the default, then the
        /// container name, the certificate name and (issued by.
        /// </summary>
        static int Rows(string listing)
        {
            return Regex.Matches(listing, @"^ *\d +\*? +\S+ +\S+ \(issued by", RegexOptions.Multiline).Count;
        }

        [Fact]
        public void AnEmptyCardListsNoContainer()
        {
            string output = f.Run("listcontainers", "-reader", "0");
            Assert.Contains("Index Default Container Name Certificate", output);
            Assert.Equal(0, Rows(output));
        }

        [Fact]
        public void ImportCreatesContainersAndOverwritesOne()
        {
            // The first import, given a name, becomes index 0 and the default; the second gets a
            // generated name in braces, 36 characters of hex digits and dashes.
            Import("alice", "123456", "-create", "-containername", "work");
            Import("bob", "123456", "-create");
            string list = f.Run("listcontainers", "-reader", "0");
            Assert.Matches(@"0 +\* +work +alice \(issued by alice", list);
            Assert.Matches(@"1 +\{[0-9a-f-]{36}\} +bob \(issued by bob", list);

            // Importing into container 0 replaces its certificate but keeps its name, and the
            // count stays at two.
            string overwritten = Import("bob", "123456", "-container", "0");
            Assert.Matches(@"0 +\* +work +bob \(issued by bob", overwritten);
            Assert.Equal(2, Rows(overwritten));
        }

        [Fact]
        public void AWrongPasswordOrPinLeavesTheCardUnchanged()
        {
            Import("alice", "123456", "-create");
            // A wrong file password leaves the single container as it was.
            string badPassword = f.Run("importpkcs12", "-reader", "0", "-pkcs12file", f.P12("bob"), "-pkcs12pwd", "wrong", "-create", "-pin", "123456");
            Assert.Equal(1, Rows(badPassword));
            // A wrong PIN uses up one of the three attempts and leaves the existing container
            // unchanged.
            string badPin = Import("bob", "999999", "-container", "0");
            Assert.Contains("Authenticate failed: 0x8010006B SCARD_W_WRONG_CHV", badPin);
            Assert.Contains("Remaining attempts: 2", badPin);
            Assert.Matches(@"0 +\* +\S+ +alice \(issued by alice", badPin);
            Assert.Equal(1, Rows(badPin));
        }

        [Fact]
        public void DeleteRemovesTheContainerAndRefusesAnUnknownName()
        {
            Import("alice", "123456", "-create");
            Import("bob", "123456", "-create");
            // Deleting index 1 removes the second import, so only the other container stays.
            string deleted = f.Run("deletecontainer", "-reader", "0", "-container", "1", "-pin", "123456");
            Assert.Contains("The container has been removed.", deleted);
            Assert.Equal(1, Rows(deleted));
            Assert.DoesNotContain("bob", deleted);

            // An unknown name is reported and nothing is removed.
            string unknown = f.Run("deletecontainer", "-reader", "0", "-containername", "nobody", "-pin", "123456");
            Assert.Contains("No container found which matches the name 'nobody'.", unknown);
            Assert.Equal(1, Rows(f.Run("listcontainers", "-reader", "0")));
        }

        [Fact]
        public void PinChangeMakesTheNewPinTheOneNeeded()
        {
            // A wrong current PIN counts as a failed attempt.
            string wrong = f.Run("pinchange", "-reader", "0", "-pin", "000000", "-newpin", "4321");
            Assert.Contains("PIN change failed: 0x8010006B SCARD_W_WRONG_CHV", wrong);
            Assert.Contains("Remaining attempts: 2", wrong);

            Assert.Contains("PIN change OK.", f.Run("pinchange", "-reader", "0", "-pin", "123456", "-newpin", "4321"));
            // After the change the old PIN no longer opens the card, and the new one does.
            Assert.Equal(0, Rows(Import("alice", "123456", "-create")));
            Assert.Equal(1, Rows(Import("alice", "4321", "-create")));
        }

        [Fact]
        public void ThreeWrongPinsBlockThePin()
        {
            // Each wrong PIN lowers the remaining count; the third blocks the PIN, after which
            // even the right one is refused.
            Assert.Contains("Remaining attempts: 2", Import("alice", "1", "-create"));
            Assert.Contains("Remaining attempts: 1", Import("alice", "2", "-create"));
            Assert.Contains("SCARD_W_CHV_BLOCKED", Import("alice", "3", "-create"));
            string blocked = Import("alice", "123456", "-create");
            Assert.Contains("Authenticate failed: 0x8010006C SCARD_W_CHV_BLOCKED", blocked);
            Assert.Equal(0, Rows(blocked));
        }

        [Fact]
        public void PropagateDefaultPutsTheDefaultCertificateIntoTheUserStore()
        {
            Import("alice", "123456", "-create");
            Import("bob", "123456", "-create");
            // The first import is the default container, so its certificate is expected in the
            // current user's personal store and the second is not mentioned.
            X509Certificate2 alice = new X509Certificate2(f.P12("alice"), "secret");
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                string output = f.Run("propagatedefault", "-reader", "0");
                Assert.Contains("has been propagated.", output);
                Assert.DoesNotContain("bob", output);
                store.Open(OpenFlags.ReadWrite);
                Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, alice.Thumbprint, false));
            }
            finally
            {
                // The store is opened again in finally so the certificate is removed even when an
                // assertion fails.
                store.Open(OpenFlags.ReadWrite);
                store.Remove(alice);
                store.Close();
            }
        }
    }
}
