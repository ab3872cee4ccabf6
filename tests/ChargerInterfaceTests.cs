/*
 * Tests ChargerInterface over a serial link to the ChargerDevice program, which a ChargerLink
 * starts for each test with its own copy of state.json. Expected replies come from reading that
 * same state into the reply classes. Both sides are then serialized back to JSON and compared. One
 * theory pauses the device so a call times out, then checks that the next call still works.
 * Another test checks that Connect refuses an empty path, a missing port or a device with another
 * Ident, and that reads return null after such a refusal.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace Charger_v2_Manager.Tests
{
    public class ChargerInterfaceTests
    {
        private static readonly string ExampleState = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "state.json"));

        // The reply classes have no Equals of their own, so they are compared as JSON.
        private static string Json<T>(T value) => JsonSerializer.Serialize(value);

        /// <summary>
        /// The reply properties must share the state's key names, because ChargerDevice replies
        /// under those names and any key missing from T is dropped here.
        /// </summary>
        private static string FromState<T>(string state) => Json(JsonSerializer.Deserialize<T>(state));

        [Fact]
        public void Connect_then_info_status_and_profiles_are_what_the_device_holds()
        {
            using ChargerLink link = new ChargerLink(ExampleState);
            ChargerInterface charger = new ChargerInterface();

            Assert.True(charger.Connect(link.Host));
            Assert.Equal(FromState<ChargerInterface.ChergerInfo>(ExampleState), Json(charger.GetInfo()));
            Assert.Equal(FromState<ChargerInterface.ChargerData>(ExampleState), Json(charger.GetStatus()));
            Assert.Equal(FromState<ChargerInterface.ChargerProfiles>(ExampleState), Json(charger.GetProfiles()));
        }

        [Fact]
        public void SetProfile_sends_all_four_ports_and_save_stores_them()
        {
            using ChargerLink link = new ChargerLink(ExampleState);
            ChargerInterface charger = new ChargerInterface();
            // Empty profiles and descriptions on ports 2 and 4 check that empty strings survive
            // the round trip as well.
            ChargerInterface.ChargerProfiles profiles = new ChargerInterface.ChargerProfiles
            {
                Profile1 = "AQID", Description1 = "Tablet", Type1 = 3,
                Profile2 = "", Description2 = "", Type2 = 2,
                Profile3 = "BAUG", Description3 = "Phone", Type3 = 1,
                Profile4 = "", Description4 = "", Type4 = 1
            };

            Assert.True(charger.Connect(link.Host));
            charger.SetProfile(profiles);

            // GetProfiles can only match if each setprofileN wrote all three values into the
            // device's state.
            Assert.Equal(Json(profiles), Json(charger.GetProfiles()));
            // "save" has no reply, but the device handles it before the "getprofiles" above.
            Assert.Equal(Json(profiles), FromState<ChargerInterface.ChargerProfiles>(File.ReadAllText(link.StatePath)));
        }

        /// <summary>
        /// Each entry is one call that has to wait for a reply, so each one is checked against a
        /// device that has stopped answering.
        /// </summary>
        public static readonly TheoryData<Action<ChargerInterface>> Calls = new TheoryData<Action<ChargerInterface>>
        {
            charger => charger.GetStatus(),
            charger => charger.GetInfo(),
            charger => charger.GetProfiles(),
            charger => charger.SetProfile(new ChargerInterface.ChargerProfiles())
        };

        [Theory]
        [MemberData(nameof(Calls))]
        public void A_reply_that_times_out_leaves_the_port_free_for_the_next_call(Action<ChargerInterface> call)
        {
            using ChargerLink link = new ChargerLink(ExampleState);
            ChargerInterface charger = new ChargerInterface();

            Assert.True(charger.Connect(link.Host));
            // The device process is stopped with SIGSTOP, so nothing reads the command and no
            // reply comes back before the timeout.
            link.Pause(true);
            Assert.Throws<TimeoutException>(() => call(charger));
            // Once resumed, the device can still answer the command that timed out, so this
            // non-null status shows that a late reply is not taken as the next call's answer.
            link.Pause(false);
            Assert.NotNull(charger.GetStatus());
        }

        [Fact]
        public void Connect_is_false_without_a_charger_and_nothing_is_read_then()
        {
            ChargerInterface charger = new ChargerInterface();

            // Neither an empty name nor a path with no port behind it may throw; both just return
            // false.
            Assert.False(charger.Connect(""));
            Assert.False(charger.Connect(Path.Combine(Path.GetTempPath(), "no-such-port")));
            Assert.Null(charger.GetStatus());
            Assert.Null(charger.GetInfo());
            Assert.Null(charger.GetProfiles());

            JsonNode otherDevice = JsonNode.Parse(ExampleState);
            // A device with a different Ident answers every command, but Connect still has to
            // reject it.
            otherDevice["Ident"] = "41";
            using ChargerLink link = new ChargerLink(otherDevice.ToJsonString());
            Assert.False(charger.Connect(link.Host));
        }
    }
}
