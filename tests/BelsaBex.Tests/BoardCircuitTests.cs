/*
 * Runs xUnit tests over distribution boards and their circuits against the shared app database.
 * Each test makes a fresh EICR with NewEicr and fills a board with BoardWith. It then acts either
 * on the model's methods directly or through the board page and circuits window, which are built
 * on the test thread after TestUi.Start. Pop-ups are answered with TestUi.Answer. Most checks read
 * the circuit rows back with Stored, so they cover both the in-memory change and what was saved.
 */
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Certificates.BoardTest;
using BelsaBex.Views.Certificates.Boards;
using BelsaBex.Views.Generic;
using BelsaBex.Views.Generic.Modal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Xunit;

namespace BelsaBex.Tests
{
    // Distribution boards and their circuits: copying a board, moving and splitting circuits, the Max Zs limit a
    // circuit takes from its protective device, and the circuits window's flood fill and Max Zs check.
    [Collection("AppDatabase")]
    public class BoardCircuitTests
    {
        /// <summary>
        /// The fixture parameter puts the class in the AppDatabase collection, whose fixture xUnit
        /// builds once and shares with the other classes of that collection, so their tests do not
        /// run in parallel.
        /// </summary>
        public BoardCircuitTests(AppDatabaseFixture db) { }

        /// <summary>
        /// Makes and stores a new EICR and loads its details. BoardWith then reads the
        /// certificate's boards list from the returned object.
        /// </summary>
        static async Task<certificate> NewEicr()
        {
            // A job number of "BC-" plus six hex characters of a new GUID keeps each test's
            // certificate apart in the shared database.
            var cert = new certificate { type = CertificateType.EICR, Version = "18.2", job_no = "BC-" + Guid.NewGuid().ToString("N")[..6] };
            Assert.True(await cert.Create());
            cert.LoadDetails(false, false);
            return cert;
        }

        /// <summary>
        /// Builds and saves a board on the certificate with one circuit per designation, in the
        /// order given.
        /// </summary>
        static board BoardWith(certificate cert, params string[] designations)
        {
            // Numbered one past the boards the certificate already holds, so it follows them.
            var brd = new board(cert.id, cert.installation_id, cert.boards.Count + 1);
            // Starting at 1 adds one circuit fewer than there are designations, so the loop below
            // relies on the new board holding one circuit already. For "A", "B", "C" two circuits
            // are added and indexes 0 to 2 are set.
            for (int i = 1; i < designations.Length; i++)
                brd.AddCircuit(brd.circuits.Count);
            for (int i = 0; i < designations.Length; i++)
                brd.circuits[i].Designation = designations[i];
            // Saving writes the board and its circuits, so Stored can read them back.
            brd.Save();
            return brd;
        }

        /// <summary>
        /// Reads the board's circuit rows from the database ordered by their stored number, so the
        /// result shows saved order rather than the in-memory list.
        /// </summary>
        static List<circuit> Stored(board brd) =>
            AppSettings.Database.Table<circuit>().Where(e => e.board_id == brd.id).OrderBy(e => e.number).ToList();

        [Fact]
        public async Task CopiedBoardTakesItsOwnCopyOfEveryCircuit()
        {
            var cert = await NewEicr();
            var original = BoardWith(cert, "Lights", "Sockets");
            // The value is saved on the original before copying, and the check below reads it from
            // the copy's stored second row.
            original.circuits[1].CircuitR1 = "0.45";
            original.Save();

            // The copy constructor stores the new board and its own circuit rows.
            var copy = new board(original);

            Assert.Equal("Copy of " + original.designation, copy.designation);
            // The copy takes the number after the original.
            Assert.Equal(original.number + 1, copy.number);
            Assert.Equal(new[] { "Lights", "Sockets" }, Stored(copy).Select(c => c.designation));
            Assert.Equal("0.45", Stored(copy)[1].circuit_r1);
            // The original still has its two rows, so the copy's rows are new ones rather than the
            // original's moved across.
            Assert.Equal(2, Stored(original).Count);
            // A second board on the certificate never repeats a designation.
            Assert.NotEqual(original.designation, new board(cert.id, cert.installation_id, original.number).designation);
        }

        /// <summary>A tap on the board's cog in the certificate's side list, then a choice in its menu.</summary>
        static async Task BoardMenu(CertificateShell shell, string designation, string action)
        {
            // The row is built from the side list's item template and bound by hand to the board's
            // page. Its tap then goes to the same handler a row on the screen uses.
            var row = (View)shell.FindByName<CollectionView>("nav_list").ItemTemplate.CreateContent();
            row.BindingContext = shell.ViewModel.Pages.Single(p => p.PageTitle == designation);
            // Single also checks that the row holds exactly one cog image.
            TestUi.Tap(row.GetVisualTreeDescendants().OfType<Image>().Single(i => ((FileImageSource)i.Source).File == "bm_icons_cog.png"));
            await TestUi.Answer(action);
        }

        [Fact]
        public async Task CopiedAndMovedBoardsKeepTheOrderShownAfterAReopen()
        {
            TestUi.Start();
            var cert = await NewEicr();
            // With the board the new certificate comes with, this gives DB 1 to DB 4.
            for (int n = 2; n <= 4; n++)
                new board(cert.id, cert.installation_id, n);
            // The certificate is read again from the database so the shell sees all four boards.
            var shell = new CertificateShell(AppSettings.Database.Find<certificate>(cert.id));
            ((App)Application.Current).Page = shell;

            // The menu takes taps again once the shell has done the last one.
            var clicked = typeof(CertificateShell).GetField("Clicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
            // Titles of the board pages in the order the shell shows them.
            string[] Shown() => shell.ViewModel.Pages.Where(p => p.View is DistributionBoard_18_2).Select(p => p.PageTitle).ToArray();
            // Waits until the named board sits at the given index and the shell's Clicked flag is
            // clear.
            Task Done(int at, string board) => TestUi.WaitFor(() => Shown()[at] == board && !(bool)clicked.GetValue(shell) ? shell : null);

            // Copying DB 2 puts "Copy of DB 2" straight after it, at index 2.
            await BoardMenu(shell, "DB 2", "Copy Board");
            await Done(2, "Copy of DB 2");
            await BoardMenu(shell, "DB 1", "Move Down");
            // The answer 3 takes DB 1 from the top down three places, to index 3 of the five
            // boards.
            await TestUi.AnswerPrompt(shell, "3");
            await Done(3, "DB 1");

            var order = new[] { "DB 2", "Copy of DB 2", "DB 3", "DB 1", "DB 4" };
            Assert.Equal(order, Shown());
            // A new shell built from the stored certificate shows whether the order was saved and
            // not only kept on screen.
            var reopened = new CertificateShell(AppSettings.Database.Find<certificate>(cert.id)).ViewModel.Certificate.boards;
            Assert.Equal(order, reopened.Select(b => b.designation));
            // The numbers were rewritten to match the new order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, reopened.Select(b => b.number));
        }

        [Fact]
        public async Task BoardPhaseRefusedForMixedCircuitPhasesKeepsTheBoardsOwnPhase()
        {
            TestUi.Start();
            var brd = BoardWith(await NewEicr(), "Lights", "Cooker");
            // The board is on L1 while its two circuits are on L1 and L2.
            brd.phase = "L1";
            brd.circuits[0].phase = "L1";
            brd.circuits[1].phase = "L2";
            var view = new DistributionBoard(brd);
            ((App)Application.Current).Page = new ContentPage { Content = view };

            // A tap on the phase picker's arrow opens its list of phases.
            TestUi.Tap(view.GetVisualTreeDescendants().OfType<IxsaNiaPhasePicker>().Single().Children.OfType<PickerArrowLabel>().Single());
            await TestUi.Answer("L3");
            // The OK answers the pop-up that follows the pick of L3.
            await TestUi.Answer("OK");
            // The phase is L1 before the pick, so this wait passes unless the pick left it on L3.
            await TestUi.WaitFor(() => brd.phase != "L3" ? brd : null);

            Assert.Equal("L1", brd.phase);
        }

        [Fact]
        public async Task MovedCircuitStopsAtTheEndsAndEveryRowIsRenumbered()
        {
            var cert = await NewEicr();
            var brd = BoardWith(cert, "A", "B", "C", "D");

            // An offset of 10 on a board of four stops at the end: A goes last, giving BCDA.
            brd.MoveCircuit(10, brd.circuits[0]);
            Assert.Equal("BCDA", string.Concat(Stored(brd).Select(c => c.designation)));
            // After the first move circuits[2] is D. Moving it up two places takes it from index 2
            // to the front, giving DBCA.
            brd.MoveCircuit(-2, brd.circuits[2]);
            Assert.Equal("DBCA", string.Concat(Stored(brd).Select(c => c.designation)));

            // circuits[1] is B. The rows that stay are renumbered 1 to 3 with no gap.
            brd.DeleteCircuit(brd.circuits[1]);
            Assert.Equal(new[] { 1, 2, 3 }, Stored(brd).Select(c => c.number));
            Assert.Equal("DCA", string.Concat(Stored(brd).Select(c => c.designation)));
        }

        [Fact]
        public async Task SplitAddsTheOtherPhasesInOrderAndTpTakesThemBack()
        {
            var cert = await NewEicr();
            var brd = BoardWith(cert, "Cooker", "Shower");
            // The Cooker circuit is put on L2 before it is split.
            brd.circuits[0].Phase = "L2";

            // The split keeps the L2 row and adds L1 before it and L3 after it, all with the same
            // number.
            brd.SplitCircuit(this, new SplitCircuitEventArgs(1, "L2"));

            Assert.Equal(new[] { "L1", "L2", "L3" }, brd.circuits.Take(3).Select(c => c.phase));
            Assert.All(brd.circuits.Take(3), c => Assert.Equal(1, c.number));
            // Three rows with number 1 are stored, not only held in memory.
            Assert.Equal(3, AppSettings.Database.Table<circuit>().Where(e => e.board_id == brd.id && e.number == 1).Count());

            // circuits[1] is the L2 row of the split circuit.
            brd.circuits[1].Phase = "TP";
            // Setting TP and splitting again takes the three rows back into one. The board then
            // holds the TP row and the Shower circuit, whose phase is empty.
            brd.SplitCircuit(this, new SplitCircuitEventArgs(1, "TP"));

            Assert.Equal(new[] { "TP", "" }, brd.circuits.Select(c => c.phase));
            Assert.Equal(1, AppSettings.Database.Table<circuit>().Where(e => e.board_id == brd.id && e.number == 1).Count());
        }

        [Fact]
        public async Task ASplitCircuitKeepsOneNumberWhenACircuitIsAddedAfterAReopen()
        {
            var cert = await NewEicr();
            var brd = BoardWith(cert, "Cooker", "Shower");
            brd.circuits[0].Phase = "L2";
            brd.SplitCircuit(this, new SplitCircuitEventArgs(1, "L2"));
            // LoadWays reloads the board's circuits, as a reopened board would have them.
            brd.LoadWays();

            brd.AddCircuit(brd.circuits.Count);

            // The three rows of circuit 1 count as one way, so Shower stays 2 and the new circuit
            // is 3 rather than 5.
            Assert.Equal(new[] { 1, 1, 1, 2, 3 }, Stored(brd).Select(c => c.number));
        }

        // The controls of one row of the circuit list in a pane of the circuits window.
        static T InRow<T>(ContentPage page, string pane, int row) where T : Element =>
            ((ITemplatedItemsView<Cell>)page.FindByName<Grid>(pane).Children.OfType<ListView>().Single()).TemplatedItems[row] is ViewCell cell
                ? cell.View.GetVisualTreeDescendants().OfType<T>().First() : null;

        [Fact]
        public async Task PickingALineOnATpCircuitInTheCircuitsWindowSplitsItThroughTheBoardPage()
        {
            TestUi.Start();
            var shell = new CertificateShell(await NewEicr());
            ((App)Application.Current).Page = shell;
            // The first board page is made current so its view and board are the ones the circuits
            // window works on.
            shell.ViewModel.CurrentIndex = shell.ViewModel.Pages.IndexOf(shell.ViewModel.Pages.First(p => p.View is DistributionBoard_18_2));
            var view = (DistributionBoard_18_2)shell.ViewModel.CurrentPage.View;
            view.Board.Phase = "TP";
            view.Board.circuits[0].Phase = "TP";
            view.Board.Save();
            // Reloading after the save gives the board page's circuits the TP phase from the
            // database.
            view.Board.LoadWays();

            ((IButtonController)view.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Circuits")).SendClicked();
            // Waits for the circuits window to be shown on the shell's navigation.
            var page = await TestUi.WaitFor(() => TestUi.Shown<CircuitsWindows_18_2>(shell.Navigation));
            var phase = InRow<IxsaNiaCircuitPhase>(page, "circuit_details_pane", 0);
            Assert.Equal("TP", phase.Text);
            TestUi.Tap(phase.Children.OfType<PickerArrowLabel>().Single());
            // Picking a line on a TP circuit splits it.
            await TestUi.Answer("L2");
            // The pick comes back through the picker's task, which can finish after the pop-up has closed (on the
            // screen it runs on the main thread later); the phase field has handled it once it takes taps again.
            await TestUi.WaitFor(() => (bool)typeof(IxsaNiaAutoEntry).GetField("Clicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(phase) ? null : phase);

            // The board page's own board holds the three phase rows, so the window's pick reached
            // it through that page.
            Assert.Equal(new[] { "L1", "L2", "L3" }, view.Board.circuits.Where(c => c.number == 1).Select(c => c.phase));
            Assert.Equal(3, AppSettings.Database.Table<circuit>().Where(e => e.board_id == view.Board.id && e.number == 1).Count());
        }

        [Fact]
        public async Task CircuitMovedInTheCircuitsWindowOfATpBoardKeepsItsPhase()
        {
            TestUi.Start();
            var shell = new CertificateShell(await NewEicr());
            ((App)Application.Current).Page = shell;
            // The new certificate's first board, as the shell holds it.
            var brd = shell.ViewModel.Certificate.boards[0];
            brd.phase = "TP";
            // Two added circuits give three rows, all set to TP below except the middle one.
            brd.AddCircuit(1);
            brd.AddCircuit(2);
            foreach (var c in brd.circuits)
                c.Phase = "TP";
            brd.circuits[1].Phase = "L2";
            brd.Save();
            brd.LoadWays();
            var page = new CircuitsWindows_18_2(ref brd);
            await shell.Navigation.PushModalAsync(page, false);
            // Every row on the screen, each bound to its circuit.
            for (int i = 0; i < 3; i++)
                InRow<IxsaNiaCircuitPhase>(page, "circuit_details_pane", i);
            // The middle row, the one on L2, which is moved below.
            var moved = brd.circuits[1];

            ((IButtonController)InRow<ImageButton>(page, "circuit_details_pane", 1)).SendClicked();
            // Down one place takes the middle row, number 2, to the bottom as number 3.
            await TestUi.Answer("Move Down 1");
            // The board renumbers and saves its rows in order, the moved one last.
            await TestUi.WaitFor(() => AppSettings.Database.Find<circuit>(moved.id).number == 3 ? moved : null);

            // Each row keeps its own phase after the move; the L2 row does not take TP from the
            // board.
            Assert.Equal(new[] { "TP", "TP", "L2" }, Stored(brd).Select(c => c.phase));
            // The window's third row shows the moved circuit's phase too.
            Assert.Equal("L2", InRow<IxsaNiaCircuitPhase>(page, "circuit_details_pane", 2).Text);
        }

        [Fact]
        public async Task CircuitMenuOpensAgainAfterItWasDismissed()
        {
            TestUi.Start();
            var shell = new CertificateShell(await NewEicr());
            ((App)Application.Current).Page = shell;
            var brd = shell.ViewModel.Certificate.boards[0];
            var page = new CircuitsWindows_18_2(ref brd);
            await shell.Navigation.PushModalAsync(page, false);
            // The cog of the first row opens the circuit menu.
            var cog = (IButtonController)InRow<ImageButton>(page, "circuit_details_pane", 0);

            cog.SendClicked();
            await TestUi.Answer("Dismiss");

            // A tap while the dismissed menu is still closing is ignored; a later one opens it again.
            await TestUi.WaitFor(() => { cog.SendClicked(); return TestUi.Shown<PickerView>(shell.Navigation); });
            await TestUi.Answer("Dismiss");
        }

        [Fact]
        public async Task InsertBelowInTheCircuitEditorAddsTheCircuitUnderTheOneShown()
        {
            TestUi.Start();
            var brd = BoardWith(await NewEicr(), "Lights", "Sockets");
            // The editor opens on the circuit at index 0, Lights.
            var editor = new CircuitEditor(0, brd);
            ((App)Application.Current).Page = editor;

            TestUi.Tap(editor.GetVisualTreeDescendants().OfType<Label>().Single(l => l.Text == "Menu"));
            // Insert Below adds a circuit after the one shown; Stay answers the pop-up that
            // follows.
            await TestUi.Answer("Insert Below");
            await TestUi.Answer("Stay");

            var stored = Stored(brd);
            // The new circuit sits between Lights and Sockets, at index 1.
            Assert.Equal(3, stored.Count);
            Assert.Equal("Lights", stored[0].designation);
            Assert.Equal("Sockets", stored[2].designation);
        }

        [Fact]
        public void MaxZsFollowsTheDeviceAndFlagsReadingsAboveEightyPercent()
        {
            // A type B device of that kind with a 0.4 s disconnection time.
            var cct = new circuit { ProtectiveDevice = "60898 MCB", ProtectiveType = "B", MaxDisconnection = "0.4" };
            cct.ProtectiveRating = "32";
            // For a 32 A rating the device table gives 1.37.
            Assert.Equal("1.37", cct.MaxZs);

            cct.EarthFault = "1.10";
            // 1.10 is accepted and 1.12 is not, so the limit that decides lies between these two
            // readings.
            Assert.True(cct.MaxZsInRange());
            cct.EarthFault = "1.12";
            Assert.False(cct.MaxZsInRange());

            // A device the table has no figure for clears the limit, so no reading is flagged.
            cct.ProtectiveDevice = "Unknown";
            Assert.Equal("", cct.MaxZs);
            Assert.True(cct.MaxZsInRange());
        }

        [Fact]
        public async Task FloodFillFillsOnlyEmptyCircuitsInUse()
        {
            TestUi.Start();
            var cert = await NewEicr();
            var brd = BoardWith(cert, "Lights", "Sockets", "Spare");
            // Sockets has its own reading before the flood fill.
            brd.circuits[1].CircuitR1 = "0.50";
            var page = new CircuitsWindows_18_2(ref brd);
            var flood = page.FindByName<IxsaNiaCircuitEntry>("flood_circuit_r1");

            // Each change of the flood field's text runs a fill. Lights ends with 0.9, so the row
            // the first fill set also takes the second value.
            flood.Text = "0.8";
            flood.Text = "0.9";

            // Sockets keeps its own reading, and the row named Spare stays blank.
            Assert.Equal(new[] { "0.9", "0.50", "" }, Stored(brd).Select(c => c.circuit_r1));
        }

        [Fact]
        public async Task CheckMaxZsAddsAnObservationForTheOverLimitCircuit()
        {
            TestUi.Start();
            var cert = await NewEicr();
            var shell = new CertificateShell(cert);
            ((App)Application.Current).Page = shell;
            var brd = shell.ViewModel.Certificate.boards[0];
            // The added circuit is the second one, number 2, and is the only one given a device
            // and a reading.
            brd.AddCircuit(1);
            var over = brd.circuits[1];
            over.ProtectiveDevice = "60898 MCB";
            over.ProtectiveType = "B";
            over.MaxDisconnection = "0.4";
            over.ProtectiveRating = "32";
            // 1.50 is above the 1.37 this device gives, so this circuit is over its limit.
            over.EarthFault = "1.50";
            brd.Save();
            var page = new CircuitsWindows_18_2(ref brd);
            await shell.Navigation.PushModalAsync(page, false);

            ((IButtonController)page.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Check Max Zs")).SendClicked();
            // The answers follow the check's pop-ups in turn: run the check, add an observation,
            // confirm, then close the result.
            await TestUi.Answer("Check Zs");
            await TestUi.Answer("Add Observation");
            await TestUi.Answer("Yes Please");
            await TestUi.Answer("OK");

            // Exactly one observation is stored for the certificate.
            var obs = Assert.Single(AppSettings.Database.Table<observation>().Where(o => o.certificate_id == cert.id).ToList());
            Assert.Equal(over.id, obs.circuit_id);
            Assert.Equal(ScheduleResult.C2, obs.result);
            // The observation names the circuit by its number.
            Assert.Contains("Circuit #2", obs.comment);
            // The shell's certificate holds the new observation in memory as well as in the
            // database.
            Assert.Contains(shell.ViewModel.Certificate.observations, o => o.id == obs.id);
        }

        [Fact]
        public async Task IgnoringTheWarningOfOneOverLimitZsEntryAddsNoObservation()
        {
            TestUi.Start();
            var cert = await NewEicr();
            var shell = new CertificateShell(cert);
            ((App)Application.Current).Page = shell;
            var brd = shell.ViewModel.Certificate.boards[0];
            var cct = brd.circuits[0];
            cct.ProtectiveDevice = "60898 MCB";
            cct.ProtectiveType = "B";
            cct.MaxDisconnection = "0.4";
            cct.ProtectiveRating = "32";
            var page = new CircuitsWindows_18_2(ref brd);
            await shell.Navigation.PushModalAsync(page, false);
            // The earth fault reading of the first row in the tests pane.
            var zs = InRow<IxsaNiaCircuitMaxMeasuresEarthFault>(page, "circuit_tests_pane", 0);

            ((IView)zs.Entry).IsFocused = true;
            // Focus goes to the entry before the text is set and leaves after, as it would for
            // typing, so leaving the field runs its check of the reading.
            zs.Entry.Text = "1.50";
            ((IView)zs.Entry).IsFocused = false;
            await TestUi.Answer("Ignore");
            // The answer comes back off the page's thread; an observation form would be pushed by now.
            await Task.Delay(500);

            // Ignore keeps the reading that was entered.
            Assert.Equal("1.50", cct.EarthFault);
            // The circuits window is still on top, so no observation form was opened.
            Assert.Same(page, shell.Navigation.ModalStack.Last());
            Assert.Empty(AppSettings.Database.Table<observation>().Where(o => o.certificate_id == cert.id).ToList());
        }
    }
}
