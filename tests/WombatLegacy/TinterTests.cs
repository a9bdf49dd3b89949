/*
 * Drives the tinter and dispenser wrappers against the machine objects they wrap. It checks what
 * reaches those machines and which events come back. Machine builds the tinter machine from a text
 * file named by an environment variable, which is cleared again right after construction. The
 * tinter tests then read the machine's recorded dispenses, mix count and colorant levels. The
 * dispenser test swaps the controller's static wrapper factory for one that returns a kept
 * instance, then restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDD;
using MR_TINTERLib;
using WombatLegacy.Tinters;
using Xunit;

namespace Tests.WombatLegacy
{
    public class TinterTests
    {
        /// <summary>The machine as the wrappers' callers create it, given by the file MR_TINTER_FILE names.</summary>
        private static AlraLio_MR_TinterClass Machine()
        {
            using (var folder = new TempFolder())
            {
                // Three protocol rows for two brands, and colorant rows giving B1 a starting level
                // of 10 and Y3 a starting level of 1.2; the level assertions below are traced from
                // these numbers.
                Environment.SetEnvironmentVariable("MR_TINTER_FILE", folder.Write("tinter.txt", "protocol,Lenteq,7,Integrated\nprotocol,Lenteq,8,Serial\n" +
                    "protocol,Corob,12,FM - XML\ncolorant,B1,10\ncolorant,Y3,1.2\nlow,1.0\n"));
                try
                {
                    // Cast to the class type, which exposes Dispenses, Mixes and ColorantLevels
                    // for the assertions. The machine must read the file while it is constructed,
                    // because the folder is deleted as soon as this method returns.
                    return (AlraLio_MR_TinterClass)new AlraLio_MR_Tinter();
                }
                finally
                {
                    // Cleared in finally, so the variable does not carry over to other tests even
                    // when construction throws.
                    Environment.SetEnvironmentVariable("MR_TINTER_FILE", null);
                }
            }
        }

        [Fact]
        public void FormulaIsSentToTheTinterAndTinted()
        {
            var machine = Machine();
            var tinter = new Tinter(new TinterComWrapper(machine));

            // Brands come from the protocol rows in order of first appearance, with no duplicates.
            Assert.Equal(new[] { "Lenteq", "Corob" }, tinter.Brands.ToArray());
            Assert.Equal(new[] { "Integrated", "Serial" }, tinter.GetProtocolsForBrand("Lenteq").ToArray());
            // The protocol name for a brand and tinter name is the number column of its row.
            Assert.Equal("12", tinter.GetProtocolNameFor("Corob", "FM - XML"));
            tinter.Port = "COM3";
            tinter.FormulaName = "Ocean";
            tinter.TinterNumber = "2";
            tinter.SetColorantName("B1", 0);
            tinter.SetColorantAmount("2.5", 0);
            tinter.SetColorantName("Y3", 1);
            tinter.SetColorantAmount("0.1", 1);

            // The tinter name given here is what the dispense record shows under TinterName.
            tinter.Tint("Serial");

            var dispense = machine.Dispenses.Single();
            Assert.Equal("Ocean", dispense["FormulaName"]);
            Assert.Equal("COM3", dispense["Port"]);
            Assert.Equal("Serial", dispense["TinterName"]);
            Assert.Equal("2", dispense["TinterNumber"]);
            Assert.Equal("2.5", dispense["colorant:B1"]);
            // B1 started at 10; dispensing 2.5 leaves 7.5, compared to six decimal places.
            Assert.Equal(7.5, machine.ColorantLevels["B1"], 6);
            // An unknown tinter name throws ArgumentException, and an empty one throws
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => tinter.Tint("Parallel"));
            Assert.Throws<ArgumentNullException>(() => tinter.Tint(""));
        }

        [Fact]
        public void PurgeMixAndLowColorantWarningsReachTheCaller()
        {
            var machine = Machine();
            var wrapper = new TinterComWrapper(machine);
            var tinter = new Tinter(wrapper);
            var lowColorants = 0;
            var warnings = new List<string>();
            // Held in a typed variable so the same delegate can be removed later with -=.
            _IXRite_MR_TinterEvents_LowColorantEventHandler onLow = () => lowColorants++;
            wrapper.LowColorant += onLow;
            wrapper.DispenserWarning += warnings.Add;

            // Purge returns false while no port is set and true once one is.
            Assert.False(tinter.PurgeItaltinto());
            tinter.Port = "COM1";
            Assert.True(tinter.PurgeItaltinto());
            tinter.MixItaltinto();
            Assert.Equal(1, machine.Mixes);
            Assert.Equal(0, lowColorants);

            // Y3 starts at 1.2; dispensing 0.6 leaves 0.6, which raises one LowColorant event and
            // puts Y3 in the low list.
            tinter.SetColorantName("Y3", 0);
            tinter.SetColorantAmount("0.6", 0);
            tinter.Tint("Integrated");
            Assert.Equal(1, lowColorants);
            Assert.Equal(new[] { "Y3" }, (string[])wrapper.GetLowColorantsItaltinto());

            // Repeating the 0.6 dispense on what remains is refused with a NotEnoughColorant
            // warning naming Y3. As the final count of 1 shows, it raises no second LowColorant
            // event.
            tinter.Tint("Integrated");
            Assert.Equal(new[] { "NotEnoughColorant:Y3" }, warnings.ToArray());
            // With the port closed, mixing reports PortNotOpen through DispenserWarning instead of
            // throwing.
            wrapper.ClosePort();
            wrapper.LowColorant -= onLow;
            tinter.MixItaltinto();
            Assert.Equal("PortNotOpen", warnings.Last());
            Assert.Equal(1, lowColorants);
        }

        [Fact]
        public void DispenserRunsInitDispensePurgeCleanFillAndShutdownWithEvents()
        {
            using (var folder = new TempFolder())
            {
                // Two canister rows, B1 and W1; the expected event sequence below follows from
                // these rows together with the job amounts.
                var config = folder.Write("idd.ini", "B1,2.0,0.5\r\nW1,0.4,0.5\r\n");
                // The controller drives the device through the wrapper the default factory makes;
                // the test keeps that wrapper to move to the fill position, which only it offers.
                var dispenser = IdexControllerWrapper.CreateDispenser2Wrapper();
                // The default factory is saved, replaced only for the constructor call, and put
                // back right after, so controllers created later get their own wrapper again.
                var factory = IdexControllerWrapper.CreateDispenser2Wrapper;
                IdexControllerWrapper.CreateDispenser2Wrapper = () => dispenser;
                var controller = new IdexControllerWrapper();
                IdexControllerWrapper.CreateDispenser2Wrapper = factory;
                var events = new List<string>();
                var progress = new List<double>();
                // Each handler appends a tag, so the final list records the order of events across
                // the whole run.
                controller.OnInitDone += (code, text) => events.Add("init " + code);
                controller.OnDispenseProgress += progress.Add;
                controller.OnDispenseDone += (code, text) => events.Add("dispense " + code + text);
                controller.OnPurgeDone += (code, text) => events.Add("purge " + code);
                controller.OnCleanNozzlesDone += (code, text) => events.Add("clean " + code);
                controller.OnMoveToFillPositionDone += (code, text) => events.Add("fill " + code);
                controller.OnShutdownDone += (code, text) => events.Add("shutdown " + code);
                controller.OnCanisterWarningLevel += (id, level, unit) => events.Add("low " + id);
                controller.OnCanisterEmpty += id => events.Add("empty " + id);

                // A missing file gives init code 1 and leaves the controller uninitialized; the
                // valid file then gives init 0.
                controller.StartInit(folder.File_("missing.ini"));
                Assert.False(controller.IsInitialized);
                controller.StartInit(config);
                Assert.True(controller.IsInitialized);
                Assert.Equal(2, controller.CanisterCount);
                Assert.Equal("W1", controller.GetCanisterByIndex(1).ComponentId);

                // The cast gives access to Add, which fills the job that the next StartDispense
                // sends.
                var job = (DispenseJob2Class)controller.GetJob();
                job.Add("B1", 1.6);
                job.Add("W1", 0.1);
                controller.StartDispense();
                // Two components in the job give progress of 50 and then 100.
                Assert.Equal(new[] { 50.0, 100.0 }, progress.ToArray());
                controller.Purge("B1");
                controller.StartCleanNozzles();
                // Called on the kept wrapper, not on the controller; its completion still reaches
                // the controller's handler, as the "fill 0" entry shows.
                dispenser.StartMoveToFillPosition("B1");
                // This second job asks for more W1 than is left, as the expected "empty W1" and
                // dispense code 2 with its message show.
                job.Add("W1", 0.5);
                controller.StartDispense();
                controller.StartShutdown();

                Assert.Equal(new[] { "init 1", "init 0", "low B1", "low W1", "dispense 0", "low B1", "purge 0", "clean 0", "fill 0",
                    "empty W1", "dispense 2Not enough colorant in canister W1", "shutdown 0" }, events.ToArray());
                // Shutdown leaves the controller uninitialized.
                Assert.False(controller.IsInitialized);
            }
        }
    }
}
