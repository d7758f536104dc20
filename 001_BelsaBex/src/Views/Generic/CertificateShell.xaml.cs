/*
 * Runs the "D.B. Position Options" menu for a certificate's distribution boards. A tap on a board
 * page's more-actions control opens a picker, and the chosen action changes the certificate's
 * board list, the board numbers, the database rows and the shell's pages together. Each insert or
 * move keeps the board's place in ViewModel.Certificate.boards in step with its page in
 * ViewModel.Pages, and shifts the other boards' numbers to make room or close the gap. Clicked is
 * set once an action is under way and cleared by the tap handler after BoardActions returns. Saves
 * of new or moved boards go to Timer.StartTimer with a delay.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Maui.PDFView;
using Microsoft.Maui.Platform;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Certificates;
using BelsaBex.Views.Certificates.Boards;

namespace BelsaBex.Views.Generic
{
    public partial class CertificateShell : ContentPage
    {
        /// <summary>
        /// The tapped control's parameter must be a SliderPage; anything else arrives as null and
        /// BoardActions does nothing. Clicked is cleared here after every path, including the early
        /// returns inside BoardActions.
        /// </summary>
        private async void MoreActions_Tapped(object? sender, TappedEventArgs e)
        {
            await BoardActions(e.Parameter as SliderPage);
            Clicked = false;
        }

        /// <summary>
        /// The D.B. position options for a board's page; the action is asked for unless given.
        /// </summary>
        private async Task BoardActions(SliderPage page, string action = null)
        {
            if (page != null && ViewModel.Certificate != null)
            {
                var brd = new board();
                // The page's view type follows the certificate version: version "18.2" pages hold
                // DistributionBoard_18_2 and all others hold DistributionBoard. Both expose the
                // edited board through Board.
                if (ViewModel.Certificate.Version == "18.2")
                {
                    var b = page.View as DistributionBoard_18_2;
                    brd = b.Board;
                }
                else
                {
                    var b = page.View as DistributionBoard;
                    brd = b.Board;
                }

                // Every insert and move below is placed relative to this list position of the
                // tapped board.
                var index = ViewModel.Certificate.boards.IndexOf(brd);

                var actions = new List<string>();
                actions.Add(ADD_BOARD);
                actions.Add(COPY_BOARD);
                actions.Add(DELETE_BOARD);
                actions.Add(MOVE_UP);
                actions.Add(MOVE_DOWN);
                actions.Add(INSERT_ABOVE);
                actions.Add(INSERT_BELOW);

                // A passed-in action skips the picker. A null result from the picker means nothing
                // is done.
                action ??= await App.Instance.OpenPickerForResponse("D.B. Position Options",actions);

                if (action != null)
                {
                    switch (action)
                    {
                        case ADD_BOARD:
                            Clicked = true;
                            // The new board's number is one past the current count, so three
                            // boards give number 4. It is still placed straight after the tapped
                            // board in both the list and the pages, and no other board is
                            // renumbered.
                            var newBoard = new board(ViewModel.Certificate.id, ViewModel.Certificate.installation_id, ViewModel.Certificate.boards.Count + 1);
                            newBoard.SetDefaultEngineer();
                            ViewModel.Certificate.boards.Insert(index + 1, newBoard);
                            var idx = ViewModel.Pages.IndexOf(page);
                            AddBoardView(newBoard, idx + 1);
                            // The save is passed to Timer.StartTimer with a two-second span rather
                            // than run here, after the list and page have been updated.
                            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                            {
                                newBoard.Save();
                            });
                            break;
                        case COPY_BOARD:
                            Clicked = true;
                            // The copy is built from the tapped board and placed straight after it
                            // in both the list and the pages. It takes the number after the tapped
                            // board, so every board from that number shifts up by one, as for
                            // Insert Below.
                            var nxtBrd = new board(brd);
                            MoveBoardsDownFrom(nxtBrd.number);
                            ViewModel.Certificate.boards.Insert(index + 1, nxtBrd);
                            var ind = ViewModel.Pages.IndexOf(page);
                            AddBoardView(nxtBrd, ind + 1);
                            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                            {
                                nxtBrd.Save();
                            });
                            break;
                        case DELETE_BOARD:
                            if (ViewModel.Certificate.boards.Count == 1)
                            {
                                //we cannot delete the last board as we will have an empty certificate
                            }
                            else
                            {
                                Clicked = true;
                                // A board may not be deleted while any board row in the database
                                // names one of its circuits as supply_from. The circuit ids are
                                // gathered first so the query can test them with Contains.
                                var circuit_ids = brd.circuits.Select(f => f.id).ToArray();
                                var exists = AppSettings.Database.Table<board>().Where(f => circuit_ids.Contains(f.supply_from)).ToList();
                                if(exists != null && exists.Count > 0)
                                {
                                    await App.Instance.
                                        DisplayAlert("", $"You cannot delete this board as there are {exists.Count} board(s) supplied from this boards circuits. Please disconnect the boards to delete", "OK");
                                }
                                else
                                {
                                    AppSettings.PlayPrompt();
                                    if (await App.Instance.DisplayAlert("", "Are you sure you want to delete this board?", "Yes", "No"))
                                    {
                                        // Circuits are deleted before the board itself, then the
                                        // board leaves the list and its page is removed. The
                                        // second argument tells RemoveBoardView whether the
                                        // removed page was the one on screen.
                                        brd.DeleteCircuits();
                                        brd.Delete(true);
                                        ViewModel.Certificate.boards.Remove(brd);
                                        RemoveBoardView(page, page == ViewModel.CurrentPage);
                                    }
                                }
                                // ModalLoading.Remove is scheduled whether the delete went ahead,
                                // was refused or was declined.
                                Timer.StartTimer(TimeSpan.FromSeconds(0.5), (s, args) =>
                                {
                                    ModalLoading.Remove();
                                });
                            }
                            break;
                        case MOVE_UP:
                            Clicked = true;

                            // maxLength 3 and the numeric keyboard limit the entry. A cancel or an
                            // empty entry ends the action here.
                            string upRes = await DisplayPromptAsync(MOVE_UP, "How many places to move? (whole numbers only)", "Move", "Cancel", 
                                placeholder: "e.g. '2'", maxLength: 3, keyboard: Keyboard.Numeric);

                            if (string.IsNullOrEmpty(upRes))
                            {
                                Clicked = false;
                                return;
                            }

                            short upResInt = 0;
                            // short.TryParse rejects decimals and values outside the short range.
                            // A zero or negative count parses, skips the move and leaves only the
                            // delayed save.
                            bool upTryConv = short.TryParse(upRes, out upResInt);
                            if (!upTryConv)
                            {
                                await DisplayAlert("Warning", "We can only accept whole numbers (e.g. no decimals)", "OK");
                                Clicked = false;
                            }
                            else
                            {
                                var newUpBoardNumber = brd.number - upResInt;
                                // The query is lazy and reads newUpBoardNumber when enumerated, so
                                // the clamp below narrows it. It includes the moved board itself.
                                var upBoardImpacted = ViewModel.Certificate.boards.Where(x => x.number >= newUpBoardNumber && x.number <= brd.number);
                                if (upResInt > 0)
                                {
                                    // Moving past the top clamps to number 1: board 3 asked to
                                    // move 5 goes to 1 and moves 2 places. A board already
                                    // numbered 1 ends with 0 places and returns.
                                    if (newUpBoardNumber <= 0)
                                    {
                                        newUpBoardNumber = 1;
                                        upResInt = (short)(brd.number - 1);
                                    }
                                    if (upResInt == 0)
                                    {
                                        Clicked = false;
                                        return;
                                    }
                                    // OrderBy buffers the whole set before the loop, so
                                    // renumbering inside the loop does not change which boards are
                                    // visited. Each board gets the next number above
                                    // newUpBoardNumber: moving board 4 up 2 turns 2, 3, 4 into 3,
                                    // 4, 5, then the moved board is set to 2, giving 2 (moved), 3,
                                    // 4.
                                    var sortedBoards = upBoardImpacted.OrderBy(x => x.number);
                                    int count = newUpBoardNumber;
                                    foreach (var b in sortedBoards)
                                    {
                                        count++;
                                        b.number = count;
                                        b.Save();
                                    }
                                    brd.number = newUpBoardNumber;
                                    brd.Save();
                                    // The board is taken out and put back n places earlier in the
                                    // list, and its page is rebuilt n places earlier, so list
                                    // order, page order and numbers line up again.
                                    ViewModel.Certificate.boards.Remove(brd);
                                    var upsBoardIndex = ViewModel.Pages.IndexOf(page);
                                    var upsboardCurrentIndex = 0;
                                    // The shell follows the board only if its page was on screen,
                                    // and only to a positive index. For example, page 3 moved up 2
                                    // sets CurrentIndex to 1, while landing on 0 leaves
                                    // CurrentIndex unchanged here.
                                    if (page == ViewModel.CurrentPage)
                                    {
                                        upsboardCurrentIndex = upsBoardIndex - upResInt;
                                    }
                                    RemoveBoardView(page, false);
                                    ViewModel.Certificate.boards.Insert(index - upResInt, brd);
                                    AddBoardView(brd, upsBoardIndex - upResInt);
                                    if (upsboardCurrentIndex > 0)
                                        ViewModel.CurrentIndex = upsboardCurrentIndex;
                                }
                                Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                                {
                                    brd.Save();
                                });
                            }
                            break;
                        case MOVE_DOWN:
                            Clicked = true;

                            string res = await DisplayPromptAsync(MOVE_DOWN, "How many places to move? (whole numbers only)", "Move", "Cancel", placeholder : "e.g. '2'", 
                                maxLength : 3, keyboard : Keyboard.Numeric);

                            if (string.IsNullOrEmpty(res))
                            {
                                Clicked = false;
                                return;
                            }

                            short resInt = 0;
                            bool tryConv = short.TryParse(res, out resInt);
                            if (!tryConv)
                            {
                                Clicked = false;
                                await DisplayAlert("Warning", "We can only accept whole numbers (e.g. no decimals)", "OK");
                            }
                            else
                            {
                                var newBoardNumber = brd.number + resInt;

                                if (resInt > 0)
                                {
                                    // Moving past the last board clamps to the highest number:
                                    // board 2 asked to move 9 among boards 1 to 5 goes to 5 and
                                    // moves 3 places. The last board itself ends with 0 places and
                                    // returns.
                                    if (newBoardNumber > ViewModel.Certificate.boards.Max(x => x.number))
                                    {
                                        newBoardNumber = ViewModel.Certificate.boards.Max(x => x.number);
                                        resInt = (short)(newBoardNumber - brd.number);
                                    }

                                    if (resInt == 0)
                                    {
                                        Clicked = false;
                                        return;
                                    }

                                    // Boards between the old and new numbers each drop by one, in
                                    // ascending order. Moving board 2 down 2 turns 3, 4 into 2, 3,
                                    // and the moved board becomes 4. The filter reads brd.number,
                                    // which only changes after the loop.
                                    var boardImpacted = ViewModel.Certificate.boards.Where(x => x.number > brd.number && x.number <= (brd.number + resInt));
                                    var sortedBoards = boardImpacted.OrderBy(x => x.number);
                                    int count = brd.number;
                                    foreach (var b in sortedBoards)
                                    {
                                        b.number = count;
                                        count++;
                                        b.Save();
                                    }                                    
                                    brd.number = newBoardNumber;
                                    brd.Save();
                                    // As for Move Up, the list entry and the page move n places
                                    // later. CurrentIndex follows only if the page was current and
                                    // the new index is positive.
                                    ViewModel.Certificate.boards.Remove(brd);
                                    var boardIndex = ViewModel.Pages.IndexOf(page);
                                    var boardCurrentIndex = 0;
                                    if (page == ViewModel.CurrentPage)
                                        boardCurrentIndex = boardIndex + resInt;
                                    RemoveBoardView(page, false);
                                    ViewModel.Certificate.boards.Insert(index + resInt, brd);
                                    AddBoardView(brd, boardIndex + resInt);

                                    if (boardCurrentIndex > 0)
                                        ViewModel.CurrentIndex = boardCurrentIndex;
                                }
                                Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                                {
                                    brd.Save();
                                });
                            }
                            break;
                        case INSERT_ABOVE:
                            Clicked = true;
                            var newBoardNumber1 = brd.number;
                            // The new board takes the tapped board's number, and that board and
                            // every one after it shift up by one. For example, inserting above 3
                            // makes boards 3 and 4 into 4 and 5, and the new board is 3.
                            MoveBoardsDownFrom(newBoardNumber1);
                            // The new board goes into the list at the tapped board's place and its
                            // page at the tapped page's place, pushing both back by one.
                            var newBoard1 = new board(ViewModel.Certificate.id, ViewModel.Certificate.installation_id, newBoardNumber1);
                            ViewModel.Certificate.boards.Insert(index, newBoard1);
                            var ind1 = ViewModel.Pages.IndexOf(page);
                            AddBoardView(newBoard1, ind1);
                            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                            {
                                newBoard1.Save();
                            });
                            break;
                        case INSERT_BELOW:
                            Clicked = true;
                            // The new board takes the number after the tapped board: below board 3
                            // it is 4, and old boards 4 and 5 become 5 and 6. It sits straight
                            // after the tapped board in the list and the pages.
                            var newBoardNumber2 = brd.number + 1;
                            MoveBoardsDownFrom(newBoardNumber2);
                            var newBoard2 = new board(ViewModel.Certificate.id, ViewModel.Certificate.installation_id, newBoardNumber2);
                            ViewModel.Certificate.boards.Insert(index + 1, newBoard2);
                            var ind2 = ViewModel.Pages.IndexOf(page);
                            AddBoardView(newBoard2, ind2 + 1);
                            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, args) =>
                            {
                                newBoard2.Save();
                            });
                            break;
                    }
                }
            }         
        }

        /// <summary>
        /// Gives every board of the certificate numbered from number on the next number, and saves
        /// it; ToArray fixes the set before the numbers change.
        /// </summary>
        private void MoveBoardsDownFrom(int number)
        {
            foreach (var b in ViewModel.Certificate.boards.Where(x => x.number >= number).ToArray())
            {
                // A number past the highest board matches nothing, so the call then changes no
                // board.
                b.number = b.number + 1;
                b.Save();
            }
        }
    }
}
