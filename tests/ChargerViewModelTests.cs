/*
 * Tests ChargerViewModel's per-port radio-button and description rules. It reaches properties by
 * reflection, with names built from the port number, so each theory runs once for each of ports 1
 * to 4. RadioButton is read as an int: 3 after Custom is chosen, 2 after Static and 1 after a move
 * to Auto.
 */
using System.Collections.Generic;
using Xunit;

namespace Charger_v2_Manager.Tests
{
    /// <summary>
    /// Each port has its own copy of these rules, so every test runs on all four.
    /// </summary>
    public class ChargerViewModelTests
    {
        public static readonly TheoryData<int> Ports = new TheoryData<int> { 1, 2, 3, 4 };

        /// <summary>
        /// GetProperty returns null for a misspelled name, so a wrong name fails with a
        /// NullReferenceException rather than an assertion message.
        /// </summary>
        private static object Get(ChargerViewModel gui, string name) => typeof(ChargerViewModel).GetProperty(name).GetValue(gui);

        private static void Set(ChargerViewModel gui, string name, object value) => typeof(ChargerViewModel).GetProperty(name).SetValue(gui, value);

        [Theory]
        [MemberData(nameof(Ports))]
        public void A_description_shows_Custom_and_an_empty_or_null_one_hides_it_and_moves_to_Auto(int port)
        {
            ChargerViewModel gui = new ChargerViewModel();

            foreach (string empty in new[] { "", null })
            {
                // A description is set before Custom is chosen and then changed, to check that
                // replacing one non-empty description with another keeps Custom visible and
                // checked.
                Set(gui, $"Profile{port}Description", "Fast");
                Set(gui, $"Port{port}RadioButtonAsCustom", true);
                Set(gui, $"Profile{port}Description", "Slow");
                Assert.Equal("Visible", Get(gui, $"Port{port}customRadioVisible"));
                Assert.Equal(3, Get(gui, $"Port{port}RadioButton"));

                // The loop runs twice, first with "" and then with null, and each pass first
                // brings the port back to Custom.
                Set(gui, $"Profile{port}Description", empty);
                Assert.Equal("Hidden", Get(gui, $"Port{port}customRadioVisible"));
                Assert.Equal(1, Get(gui, $"Port{port}RadioButton"));
            }
        }

        [Theory]
        [MemberData(nameof(Ports))]
        public void ClearPortProfile_moves_a_Custom_port_to_Auto_even_when_its_description_is_already_empty(int port)
        {
            ChargerViewModel gui = new ChargerViewModel();
            // No description is set here, so the port is Custom while its description still has
            // its starting value.
            Set(gui, $"Port{port}RadioButtonAsCustom", true);

            gui.ClearPortProfile(port);

            Assert.Null(Get(gui, $"Profile{port}Description"));
            Assert.Equal(1, Get(gui, $"Port{port}RadioButton"));
        }

        [Theory]
        [MemberData(nameof(Ports))]
        public void Choosing_Static_after_Custom_leaves_one_button_checked_and_tells_all_three(int port)
        {
            ChargerViewModel gui = new ChargerViewModel();
            List<string> changed = new List<string>();
            Set(gui, $"Profile{port}Description", "Fast");
            Set(gui, $"Port{port}RadioButtonAsCustom", true);
            // The handler is attached only after setup, so changed records only the notifications
            // caused by the switch to Static.
            gui.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // WPF writes true to the newly checked button and false to the one it unchecks.
            Set(gui, $"Port{port}RadioButtonAsStatic", true);
            // The false arrives after Static is already true, so it must not uncheck Static or
            // change RadioButton away from 2.
            Set(gui, $"Port{port}RadioButtonAsCustom", false);

            Assert.Equal(2, Get(gui, $"Port{port}RadioButton"));
            // Exactly one of the three flags may be true, and it must agree with RadioButton.
            Assert.Equal(new object[] { false, true, false },
                new[] { Get(gui, $"Port{port}RadioButtonAsAuto"), Get(gui, $"Port{port}RadioButtonAsStatic"), Get(gui, $"Port{port}RadioButtonAsCustom") });
            Assert.Contains($"Port{port}RadioButtonAsAuto", changed);
            Assert.Contains($"Port{port}RadioButtonAsStatic", changed);
            Assert.Contains($"Port{port}RadioButtonAsCustom", changed);
        }
    }
}
