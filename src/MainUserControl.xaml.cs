/*
 * Runs a two-word text adventure set aboard a capsized liner, inside a WPF control that reads
 * commands and paints all game text itself. When Return is pressed in textBox1, the line goes to
 * input_command, which echoes it, turns it into tokens and spends a turn. It then goes to
 * do_command, which calls one verb_ handler and then show_room, and finally the log is trimmed and
 * OnRender redraws. All handlers share cp, p, ob, the two flags, turnsRemaining and the two text
 * buffers. Objects never move between lists; only their room number changes, with 0 meaning out of
 * play and 20 meaning carried. SaveGame and verb_load write and read these same fields in one
 * fixed order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.IO;

namespace Poseidon
{
    /// <summary>
    /// Interaction logic for MainUserControl.xaml
    /// </summary>
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Link back to the hosting window, used only to enable or disable its save menu item. It
        /// is null until MainWindow assigns it after its own InitializeComponent, so every use
        /// checks for null first.
        /// </summary>
        public MainWindow owner;
        /// <summary>
        /// Text painted at the top of the control: the place heading, its visible objects and its
        /// exits. show_room rebuilds it from scratch on each call.
        /// </summary>
        private string szRoomDescription;
        /// <summary>
        /// Running log of echoed commands and replies. Verbs append to it, trim_action_text keeps
        /// it near 2048 characters, and DrawContents paints it upward from just above the input
        /// box.
        /// </summary>
        private string szActionDescription;

        /// <summary>
        /// A location: name becomes the room heading, and exit holds the destination place number
        /// for each direction, with 0 meaning no passage.
        /// </summary>
        struct place
        {
            public string name;
            /// <summary>
            /// Indexed 0 north, 1 south, 2 east, 3 west, 4 up, 5 down, matching both show_room's
            /// exit_list and move_dir's argument.
            /// </summary>
            public int[] exit;

            /// <summary>
            /// Parameters come in the same order as the exit indices, so a table entry reads name,
            /// then north through down.
            /// </summary>
            public place(string theName, int
                north, int   south, int   east, int   west,
                int   up,    int   down)
            {
                exit = new int[6];

                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
                exit[4] = up;
                exit[5] = down;
            }
        };

        /// <summary>
        /// An item or fixture. room is the place where it lies, 0 while it is out of play, and 20
        /// while the player carries it; since p has only 20 entries (0 to 19), 20 never collides
        /// with a real place.
        /// </summary>
        struct adventure_object
        {
            public string name;
            public int room;

            public adventure_object( string theName, int startingRoom)
            {
                name = theName;
                room = startingRoom;
            }
        };

        /// <summary>
        /// World map indexed by place number. Entry 0 is an empty placeholder, which lets an exit
        /// value of 0 mean no passage.
        /// </summary>
        place[] p;
        /// <summary>
        /// Objects indexed by the numbers that MapNounToObject returns and the verbs test directly.
        /// Entry 0 is a placeholder that stays in room 0.
        /// </summary>
        adventure_object[] ob;
        /// <summary>
        /// Index into p of the player's current place.
        /// </summary>
        int cp;
        /// <summary>
        /// Set once by verb_turn and never cleared; move_dir refuses the up exit of place 18 until
        /// it is true.
        /// </summary>
        bool turnedValve;
        /// <summary>
        /// Separate from the bag's location: wearing leaves ob[1] at 20, so the bag still counts as
        /// carried. show_room reads it to decide whether water kills.
        /// </summary>
        bool wearingBag;
        /// <summary>
        /// Lowered once per command that parses; input_command uses it for the warning and the
        /// sinking.
        /// </summary>
        int turnsRemaining;

        /// <summary>
        /// The verb and the rest of the line exactly as typed, kept for replies such as "[verb]
        /// what?" after the words are turned into tokens.
        /// </summary>
        string verb_str;
        string noun_str;

        /// <summary>
        /// Parsed noun tokens. Each value's number is also its index in the nouns table inside
        /// input_command, so both lists must stay in the same order. Several words name one object,
        /// and MapNounToObject folds those together.
        /// </summary>
        enum NounType
        {
            none = 0,	/* to the processor, (0) == false */
            PLAS, BAG,
            SUIT, CASE,
            META, ROD,
            THER, UNDI,
            BOTT, SOAP,
            DRIL, SCRE, DRIV,
            KEYH, SAW,
            AXE, HATC, CLAW,   // Really the same -- CLAW is crow bar's name
            LIGH,
            NITR, CAPS,
            GRAT, TOIL,
            WIND,
            WALL, FLAM,
            SHUT, VALV,
            HOLE, BUTT,
            SHAF, CORR,
            CROW, BAR, // Really the same -- CLAW is crow bar's name
            NORT, SOUT, EAST, WEST, UP, DOWN,
            PIPE, WREN,		// Really the same -- PIPE is pipe wrench's name

            /// <summary>
            /// Sentinel one past the last real noun; the noun search in input_command stops when it
            /// reaches it.
            /// </summary>
            last
        };

        /// <summary>
        /// Builds the world, describes the starting place, and then sets the action log to the
        /// opening message, so the greeting is the only action text when play begins.
        /// </summary>
        public MainUserControl()
        {
            InitializeComponent();

            // Must come before show_room, which reads p, ob and cp.
            initialize_game();

            /* Greet player */
            show_room();
            // Assigned rather than appended, which gives the log its first value for all later +=
            // to build on.
            szActionDescription =
            "The cruise liner \"Poseidon\" has capsized at sea, and you're trapped on board!\n" +
            "You'd better find a way out before it sinks!\n";

            // Puts the caret in the command box so the player can type at once.
            textBox1.Focus();
        }

        /* Draw the game text on top of the control. */
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Runs after base.OnRender, so the game text is drawn after whatever the base class
            // paints; InvalidateVisual elsewhere triggers this.
            DrawContents(drawingContext);
        }

        /// <summary>
        /// Removes whole lines from the front of the log until it is at most 2048 characters, so
        /// the oldest text goes first. For example, a 2100-character log whose first line is 60
        /// characters becomes 2039 after one pass. If no newline remains, the loop stops and leaves
        /// the text longer than the limit.
        /// </summary>
        void trim_action_text()
        {
            while (szActionDescription.Length > 2048)
            {
                // Remove the first line
                int ixFirstNL;
                ixFirstNL = szActionDescription.IndexOf('\n');
                if (ixFirstNL == -1)
                    return;	// SHOULDN'T HAPPEN!
                // Keeps everything after the first newline, so each pass removes exactly one line
                // together with its terminator.
                szActionDescription = szActionDescription.Substring(ixFirstNL + 1);
            }
        }

        /*	initialize_game -- Define the world and set the starting state. */
        void initialize_game()
        {
            /* Define world (places) */
            p = new place[20] 
            {
                new place( "",                                        0,
                                                0,  0,  0,  0,  0 ),
                new place( "You are in the ship \"Poseidon\"",           0,
                                                0,  3, 11,  2,  7 ),
                new place( "You are in a cargo hold at the ship's bottom",     0,
                                                0,  0,  0,  0,  1 ),
                new place( "You are in a tool room",                 0,
                                                5,  0,  1,  0,  0 ),
                new place( "You are in an abandoned tool shed",              0,
                                                3,  0,  0,  0,  0 ),
                new place( "You are in a \"T\" intersection",               3,
                                               12,  6,  0,  0,  0 ),
                new place( "You are at one end of a hallway",                0,
                                                0,  0,  5,  0,  0 ),
                new place( "You're above a hatch at the ship's top",         0,
                                                0,  0, 10,  1,  0 ),
                new place( "You are in an average-sized bathroom",           6,
                                                0,  0,  0,  0,  0 ),
                new place( "You are in an underwater pocket",                0,
                                                0,  0,  0,  7,  0 ),
                new place( "You are in an ex-stoner's cabin",                0,
                                                0,  7,  0,  0,  0 ),
                new place( "You are in a medical \"closet\"",               0,
                                                0,  1,  0,  0,  0 ),
                new place( "You are in a room for smokers",                  5,
                                                0,  0,  0,  0,  0 ),
                new place( "You are in a passenger's room",                  0,
                                                0,  0,  0,  0,  8 ),
                new place( "You are in the ocean beside the \"Poseidon\".\n"+
                           "The surface is too far up for you to see",       0,
                                               15,  0, 13,  0,  0 ),
                new place( "You are in the ocean beside the \"Poseidon\"",   14,
                                                0,  0, 16,  0,  0 ),
                new place( "You are in a passenger's room.\n"+
                           "The passage to the south slants upward",         0,
                               17,  0,  0,  0,  0 ),
                new place( "You are at the top end of a slanting hallway",   16,
                                                0,  0,  0,  0,  0 ),
                new place( "You're below steps marked \"Propeller Room\"",   0,
                                                0, 17,  0, 19,  0 ),
                new place( "You are in the propeller room",   0,
                                                0,  0,  0,  0,  18 )
            };

            // The second argument is each object's starting place. Entries starting at 0 (open
            // suitcase, rod, undies, nitroglycerin, open window, both holes, shaft, corridor,
            // crowbar, wrench) appear only when a verb moves them into a place or into the
            // inventory. The verbs hard-code these indices, so reordering this table changes which
            // object each verb affects.
            ob = new adventure_object[30] 
            {
                new adventure_object("",0),
                new adventure_object("Plastic bag",2),
                new adventure_object("Closed suitcase",2),
                new adventure_object("Open suitcase",0),
                new adventure_object("Metal rod",0),
                new adventure_object("Long thermal undies",0),
                new adventure_object("Bottle of some liquid",11),
                new adventure_object("Hand drill",3),
                new adventure_object("Screwdriver",3),
                new adventure_object("Keyhole saw",3),
                new adventure_object("Large hand axe",4),
                new adventure_object("Hatch on the floor",7),
                new adventure_object("Metal claw",9),
                new adventure_object("Cigarette lighter",12),
                new adventure_object("Nitric acid capsule",10),
                new adventure_object("Grate",6),
                new adventure_object("Toilet",8),
                new adventure_object("Bottle of nitroglycerin",0),
                new adventure_object("Closed window",13),
                new adventure_object("Open window",0),
                new adventure_object("Wall of flames",17),
                new adventure_object("Shutoff valve",18),
                new adventure_object("1\" drilled hole",0),
                new adventure_object("Hole chopped in the ceiling",0),
                new adventure_object("Button",19),
                new adventure_object("Air shaft",0),
                new adventure_object("Corridor",0),
                new adventure_object("Crowbar",0),
                new adventure_object("Broken window",16),
                new adventure_object("Pipe wrench",0)
            };

            /* Program initialization */
            cp = 1;
            // Together with cp = 1 just above, the game starts in place 1 with both flags cleared.
            turnedValve = false;
            wearingBag = false;
            // 110 commands in total: the warning starts when the count falls below 20, and the
            // ship sinks when it reaches 0.
            turnsRemaining = 110;
        }

        /*	show_room -- Describe the room the player is currently in,
                including any objects visible in it, as well as creating
                a list of obvious exits. */
        void show_room()
        {
            // Names in exit index order, so exit_list[j] labels p[cp].exit[j].
            string[] exit_list = { "North", "South", "East", "West", "Up", "Down" };

            bool firstItem;
            int rowLength;

            // Starts from the place name on every call, so nothing from the previous room
            // survives.
            szRoomDescription = p[cp].name + ".";

            /* Describe items first */

            firstItem = false;
            rowLength = 0;

            // Starts at 1 to skip the placeholder. Carried objects at 20 never match cp, because
            // places stop at 19.
            for (int j = 1; j < ob.Length; j++)
            {
                if (ob[j].room == cp)
                {
                    // The header is added only before the first visible object, so a room with
                    // none shows just its name.
                    if (firstItem == false)
                    {
                        szRoomDescription = szRoomDescription + "  Visible items:\n\n";
                        firstItem = true;
                    }
                    // Wraps before an item would push the row past 77 characters. For example, at
                    // rowLength 70, "Nitric acid capsule" (19 characters) gives 89, so a newline
                    // comes first and the row restarts at 0.
                    if ((ob[j].name.Length + rowLength) > 77)
                    {
                        szRoomDescription = szRoomDescription + "\n";
                        rowLength = 0;
                    }
                    szRoomDescription = szRoomDescription + ob[j].name + ".  ";
                    // Adds 3 for the period and two spaces appended after the name.
                    rowLength += ob[j].name.Length + 3;
                }
            }

            /* Then describe exits */

            firstItem = false;

            // Lists exits in north, south, east, west, up, down order; a place with no exits gets
            // no exits line at all.
            for (int j = 0; j <= 5; j++)
            {
                if (p[cp].exit[j] != 0)
                {
                    if (firstItem == false)
                    {
                        szRoomDescription += "\n\nObvious exits:";
                        firstItem = true;
                    }
                    szRoomDescription = szRoomDescription + " " + exit_list[j];
                }
            }

            /* Current room-specific conditionals */
            if (wearingBag == false)
            {
                // Places 14 to 16 are open sea, and an open window (ob[19]) floods the place it is
                // in. do_command calls show_room after every verb and LoadGame calls it after
                // loading, so reaching water or opening the window without the bag on ends the
                // game at once.
                if ((cp == 14) || (cp == 15) || (cp == 16) || (ob[19].room == cp))
                {
                    szActionDescription += "You can't breathe water!  You've just drowned!!\n";
                    // Appends the ending and hides the input; show_room itself still finishes
                    // building the description.
                    adventure_over();
                }
            }
        }

        /// <summary>
        /// Paints three layers in a fixed order: the log ending just above the input box, then a
        /// white band holding the room description at the top, then the prompt beside the box. The
        /// band comes after the log, so old log lines that have risen into the top area are painted
        /// over.
        /// </summary>
        void DrawContents(DrawingContext dc)
        {
            // Calculate where verb/noun input line should be drawn at
            Point locOfInputLine = textBox1.TranslatePoint(new Point(0, 0), this);

            // The log's own height sets its top edge, so as it grows its older lines move upward
            // toward the room band.
            FormattedText t = new FormattedText(szActionDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                12,
                Brushes.Black);

            // For example, with the box at y 400 and a log 120 units high, the log's top is placed
            // at 400 - 120 - 5 = 275.
            dc.DrawText(t, new Point(5, locOfInputLine.Y - t.Height - 5));

            t = new FormattedText(szRoomDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                12,
                Brushes.Black);

            /* Clear a white rectangle LARGE enough to cover any lines
             * subsequently printed */
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, 2000, t.Height + 12));
            // The room text sits at the top-left corner, inside the white band.
            dc.DrawText(t, new Point(5, 5));

            // The separator lies at the room text's height plus 10, inside the 12-unit margin of
            // the band, directly under the description.
            dc.DrawLine(new Pen(Brushes.Black, 1),
                new Point(0, t.Height + 10),
                new Point(2000, t.Height + 10));

            // Draw "prompt" of current game mode, if applicable

            if (textBox1.Visibility == System.Windows.Visibility.Visible)
            {
                // Drawn only while the box is visible, so the prompt disappears once
                // adventure_over hides it.
                t = new FormattedText("  ------> What now? ",
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    12,
                    Brushes.Black);

                dc.DrawText(t, new Point(5, locOfInputLine.Y + 4));
            }
        }

        /// <summary>
        /// Acts only on Return; other keys are left to the text box as usual.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int verb;
                NounType noun;

                string szCommand = textBox1.Text;

                // The command runs only if it parsed and the ship has not sunk. A rejected line
                // still leaves its echo and error in the log.
                if (input_command(szCommand, out verb, out noun))
                {
                    do_command(verb, noun);
                }

                // The box is cleared whether or not the command was accepted.
                textBox1.Text = string.Empty;

                // Trimming comes before InvalidateVisual, so the repaint sees the shortened log.
                trim_action_text();
                InvalidateVisual();
            }

        }

        /*	input_command -- Read a two-word command from the player,
    verify that the words can be converted to program
    tokens, and return them by reference. */
        bool input_command(string szCommand,
            out int verb, out NounType noun)
        {
            // A verb's index is the number do_command switches on, so inserting an entry shifts
            // every later case. Index 0 is never matched because the search starts at 1. Entries
            // have at most four letters because the typed word is cut to four before comparing.
            string[] verbs  = { "", "N", "S", "E", "W", "U", "D", ".", 
                                "GET", "TAKE", "PUT", "DROP", 
                                "GO", "I", "INVE", "L", "LOOK", "DRIL", 
                                "SAW", "OPEN", "UNSC", "WEAR", "REMO", 
                                "PUSH", "PRES", "TURN", "THRO", "LIGH", 
                                "FLUS", "CHOP", "CONN", "MIX", "MAKE", 
                                "EXAM", "SWIM", "HELP", "QUIT", "CLOS", 
                                "SHUT", "SCOR", "INSE", "ASSE", "SAVE", 
                                "LOAD", "P" };

            // Same order as NounType, so nouns[(int)n] is the word for n.
            string[] nouns  = { "", 
                                "PLAS", "BAG",  "SUIT", "CASE", "META",
                                "ROD",  "THER", "UNDI", "BOTT", "SOAP",
                                "DRIL", "SCRE", "DRIV", "KEYH", "SAW",
                                "AXE",  "HATC", "CLAW", "LIGH", "NITR",
                                "CAPS", "GRAT", "TOIL", "WIND", "WALL",
                                "FLAM", "SHUT", "VALV", "HOLE", "BUTT",
                                "SHAF", "CORR", "CROW", "BAR",  "NORT",
                                "SOUT", "EAST", "WEST", "UP",   "DOWN",
                                "PIPE", "WREN" };

            // These values are what the caller gets back when parsing stops early.
            verb = 0;
            noun = NounType.none;

            // Cleared so a noun from an earlier command cannot appear in this command's messages.
            verb_str = string.Empty;
            noun_str = string.Empty;

            /* Echo command to ActionDescription */

            szActionDescription += "  ------> What now? "
                + szCommand + "\n";

            // Parse user command into verb and noun
            {
                // Find first space in szCommand
                int ixEndOfVerb;
                // Scans to the first space or to the end of the line. For "take plastic bag" it
                // stops at 4; for a single word such as "look" it stops at the length, which
                // leaves no noun.
                for (ixEndOfVerb = 0;
                    ixEndOfVerb < szCommand.Length && szCommand[ixEndOfVerb] != ' ';
                    ixEndOfVerb++)
                    ;   // NOTHING

                // First word is verb (to first space)
                verb_str = szCommand.Substring(0, ixEndOfVerb);

                // Second word is noun
                if (ixEndOfVerb < 30)
                {
                    // Skip over spaces until noun
                    int ixBeginningOfNoun;
                    // Reached only when the verb ended before position 30. For "take plastic bag"
                    // the scan starts at the space at 4 and stops at 5, and everything from there
                    // on ("plastic bag") becomes noun_str, so extra words stay inside the noun.
                    for (ixBeginningOfNoun = ixEndOfVerb;
                        ixBeginningOfNoun < szCommand.Length && szCommand[ixBeginningOfNoun] == ' ';
                        ixBeginningOfNoun++)
                        ;   // NOTHING

                    // If only spaces follow the verb, the index reaches the end and noun_str stays
                    // empty.
                    if (ixBeginningOfNoun < szCommand.Length)
                        noun_str = szCommand.Substring(ixBeginningOfNoun);
                }
            }

            /* Interpret verb and noun */
            {
                // Determine verb/direction
                string szWordToLookUp = verb_str;
                // Only the first four letters count and case is ignored, so "Inventory", "inve"
                // and "INVENTORY" all match "INVE"; shorter words such as "AXE" or "UP" are
                // compared whole.
                if (szWordToLookUp.Length > 4)
                    szWordToLookUp = szWordToLookUp.Substring(0, 4);
                szWordToLookUp = szWordToLookUp.ToUpper();

                int ixVerbOffset;
                // Linear search from 1; when nothing matches, the index ends at verbs.Length. An
                // empty command gives an empty word, which matches nothing and is reported as
                // unknown.
                for (ixVerbOffset = 1;
                    (ixVerbOffset < verbs.Length) && (szWordToLookUp != verbs[ixVerbOffset]);
                    ixVerbOffset++)
                {
                }

                if ( ixVerbOffset < verbs.Length)
                    verb = ixVerbOffset;
                else
                {
                    // Unknown verbs return before the turn counter changes, so a mistyped command
                    // costs no turn.
                    szActionDescription += "I don't know how to \"" + verb_str + "\" something.\n";
                    return false;
                }
 
                // Determine noun
                if (noun_str != string.Empty)
                {
                    // The noun is optional, but when one is typed it must be known, or the whole
                    // command is rejected with no turn spent.
                    szWordToLookUp = noun_str;
                    if (szWordToLookUp.Length > 4)
                        szWordToLookUp = szWordToLookUp.Substring(0, 4);
                    szWordToLookUp = szWordToLookUp.ToUpper();

                    NounType guessingNoun = NounType.none;
                    // Incrementing the enum steps to the next number, so the search starts at
                    // PLAS, the first real noun.
                    guessingNoun++;
                    // If the word is not in the table, the loop ends with guessingNoun equal to
                    // last.
                    while (guessingNoun < NounType.last &&
                        szWordToLookUp != nouns[(int)guessingNoun])
                        guessingNoun++;

                    if (guessingNoun < NounType.last)
                    {
                        noun = guessingNoun;
                    }
                    else
                    {
                        szActionDescription += "I don't know what \"" + noun_str + "\" is.\n";
                        return false;
                    }

                }

            }

            // Only commands that got this far use a turn. Starting from 110, the 91st accepted
            // command leaves 19 and brings the first warning; the 110th leaves 0, sinks the ship,
            // and returns false, so that command is never carried out.
            turnsRemaining = turnsRemaining - 1;
            if (turnsRemaining < 20)
            {
                szActionDescription
                    += "The Poseidon is sinking fast!\n";
                if (turnsRemaining == 0)
                {
                    szActionDescription
                        += "The Poseidon has sunk.\n";
                    adventure_over();
                    // Returning false keeps do_command, and therefore show_room, from running
                    // after the ending.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The case numbers are positions in input_command's verbs table, so synonyms share a case,
        /// such as 7, 8 and 9 for ".", GET and TAKE.
        /// </summary>
        void do_command(int verb, NounType noun)
        {
            switch (verb)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    // Verbs 1 to 6 (N, S, E, W, U, D) minus one give exit indices 0 to 5. For
                    // example, "E" is verb 3 and uses exit[2], east.
                    move_dir(verb - 1);
                    break;

                case 7:
                case 8:
                case 9:
                    verb_take(noun);
                    break;

                case 10:
                case 11:
                    verb_drop(noun);
                    break;

                case 12:
                    verb_go(noun);
                    break;

                case 13:
                case 14:
                    verb_inventory();
                    break;

                case 15:
                case 16:
                    verb_look(noun);
                    break;

                case 17:
                    verb_drill();
                    break;

                case 18:
                    verb_saw();
                    break;

                case 19:
                case 20:
                    verb_open(noun);
                    break;

                case 21:
                    verb_wear(noun);
                    break;

                case 22:
                    verb_remove(noun);
                    break;

                case 23:
                case 24:
                    verb_press(noun);
                    break;

                case 25:
                    verb_turn(noun);
                    break;

                case 26:
                    verb_throw(noun);
                    break;

                case 27:
                    verb_light();
                    break;

                case 28:
                    verb_flush();
                    break;

                case 29:
                    verb_chop();
                    break;

                case 30:
                    verb_connect();
                    break;

                case 31:
                case 32:
                    verb_make();
                    break;

                case 33:
                    // EXAM shares verb_look with L and LOOK.
                    verb_look(noun);
                    break;

                case 34:
                    verb_swim();
                    break;

                case 35:
                    verb_help();
                    break;

                case 36:
                    // QUIT ends the game directly; show_room below still runs once more.
                    szActionDescription += "Coward!\n";
                    adventure_over();
                    break;

                case 37:
                case 38:
                    verb_close(noun);
                    break;

                case 39:
                    verb_score();
                    break;

                case 40:
                    // INSE reaches verb_make and ASSE reaches verb_connect, the same handlers as
                    // MIX/MAKE and CONN.
                    verb_make();
                    break;

                case 41:
                    verb_connect();
                    break;

                case 42:
                    // SAVE first gives back the turn that input_command just used, then opens the
                    // save dialog.
                    verb_save();
                    break;

                case 43:
                    // The result of verb_load is ignored here; the show_room call below describes
                    // whatever state is now loaded.
                    verb_load();
                    break;

                case 44:
                    // "P" is treated as a drop, so "P DOWN" reaches verb_drop's DOWN case with
                    // verb_str "P".
                    verb_drop(noun);
                    break;
            }

            // Runs after every verb, so the room text, the drowning check and any change of place
            // are refreshed after each accepted command.
            show_room();
        }

        /*	This procedure moves the player according to their selected
    direction.  If they can't move in that direction due to
    map constraints, it will print an error message.  By
    declaring the "direc" variable here, the "direc" variable
    will be accurate as long as this UDN is active. */
        void move_dir(int direc)
        {
            // An exit of 0 means there is no passage. direc must be 0 to 5.
            if (p[cp].exit[direc] == 0)
            {
                szActionDescription +=
                    "There is no way to go that direction.\n";
                return;
            }

            // Place 18's up exit, to the propeller room, stays blocked until verb_turn has set
            // turnedValve.
            if ((cp == 18) && (direc == 4))
                if (turnedValve == false)
                {
                    szActionDescription +=
                        "Live steam blocks the passage.\n";
                    return;
                }

            // Only the current place changes here; the new room is described when do_command calls
            // show_room.
            cp = p[cp].exit[direc];

            szActionDescription += "Ok\n";
        }

        /*	verb_what -- Exactly what it says it does.  This UDN 
        * outputs the string "[verb] what?\n" whenever it gets 
        * called. */
        void verb_what()
        {
            // Used by handlers that need a noun. It repeats the verb as typed, so "get" gives "get
            // what?".
            szActionDescription += verb_str + " what?\n";
        }

        /*	MapNounToObject -- Given a syntax noun, this UDN will
        return which object index it's referring to.  Given
        ambiguities (such as suit and case referring to either
        the closed or open suitcases), it will consider the
        location of the player and act accordingly.  In the 
        case of AMBIGUITY, the first thought takes precedence;
        for example, saying OPEN SUIT when there is both an open
        and closed suitcase will give precedence to the open
        version.
        */
        int MapNounToObject(NounType noun, int room)
        {
            // Returns an index into ob. Nouns with no object (none and the six directions) drop
            // out of the switch and get 0, the placeholder. Its room is 0, which equals neither a
            // place nor 20, so callers then reply that it is not here or not held.
            switch (noun)
            {
                case NounType.PLAS: case NounType.BAG:
                    return 1;

                case NounType.SUIT: case NounType.CASE:
                    // Opening and closing move one suitcase to 0, so only one of the two exists at
                    // a time. For example, DROP SUIT while carrying the open suitcase passes room
                    // 20, and ob[3].room is 20, so 3 is returned.
                    if (ob[3].room == room)
                        return 3;
                    return 2;

                case NounType.META: case NounType.ROD:
                    return 4;

                case NounType.THER: case NounType.UNDI:
                    return 5;

                case NounType.BOTT:
                    // BOTT and NITR prefer the nitroglycerin when it lies in the given room;
                    // otherwise BOTT means the bottle of liquid and NITR the capsule.
                    if (ob[17].room == room)
                        return 17;
                    return 6;

                case NounType.SOAP:
                    return 6;

                case NounType.DRIL:
                    return 7;

                case NounType.SCRE: case NounType.DRIV:
                    return 8;

                case NounType.KEYH: case NounType.SAW:
                    return 9;

                case NounType.AXE:
                    return 10;

                case NounType.HATC:
                    return 11;

                case NounType.CLAW:
                    return 12;

                case NounType.LIGH:
                    return 13;

                case NounType.NITR:
                    if (ob[17].room == room)
                        return 17;
                    return 14;

                case NounType.CAPS:
                    return 14;

                case NounType.GRAT:
                    return 15;

                case NounType.TOIL:
                    return 16;

                case NounType.WIND:
                    // Prefers the broken window, then the closed one, and otherwise returns the
                    // open window.
                    if (ob[28].room == room)
                        return 28;
                    if (ob[18].room == room)
                        return 18;
                    return 19;

                case NounType.WALL: case NounType.FLAM:
                    return 20;

                case NounType.SHUT: case NounType.VALV:
                    return 21;

                case NounType.HOLE:
                    // Compares with cp, not the room argument, when choosing between the drilled
                    // hole and the chopped hole.
                    if (ob[22].room == cp)
                        return 22;
                    else
                        return 23;

                case NounType.BUTT:
                    return 24;

                case NounType.SHAF:
                    return 25;

                case NounType.CORR:
                    return 26;

                case NounType.CROW: case NounType.BAR:
                    return 27;

                case NounType.PIPE: case NounType.WREN:
                    // PIPE and WREN both name the wrench, just as CROW and BAR above both name the
                    // crowbar.
                    return 29;
            }	/* end switch (noun) */

            /* if no object matched, return false */

            return 0;

        }	/* end MapNounToObject() */

        /*	verb_take -- short for "get" and "take" */

        void verb_take(NounType noun)
        {
            int obj_ptr;

            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            // Relies on the enum order NORT, SOUT, EAST, WEST, UP; DOWN comes next and gets its
            // own reply.
            if ((noun >= NounType.NORT) && (noun <= NounType.UP))
            {
                szActionDescription += "I don't get it.\n";
                return;
            }

            if (noun == NounType.DOWN)
            {
                szActionDescription += "... and boogie!\n";
                return;
            }

            /* Can't take parts of the ship or walls of fire */

            if ((noun == NounType.HATC)
                || ((noun >= NounType.GRAT) && (noun <= NounType.CORR)))
            {
                // By enum order, GRAT through CORR covers the grate, toilet, window, flames,
                // valve, holes, button, shaft and corridor, so none of these fixtures can be
                // carried.
                szActionDescription +=
                    "It's beyond your power to do that.\n";
                return;
            }

            /* See how many objects they're currently holding */

            int obj_held = 0;

            // Counts carried objects, those at room 20, skipping the placeholder.
            for (obj_ptr = 1;
                obj_ptr < ob.Length;
                obj_ptr++)
                if (ob[obj_ptr].room == 20)
                    obj_held++;

            /* If they're holding too much, stop them from taking more */

            if (obj_held > 6)
            {
                // The test is more than 6, so a seventh object can still be taken but an eighth is
                // refused.
                szActionDescription +=
                    "You are currently holding too much. "
                    + "Try: TAKE INVENTORY\n";
                return;
            }

            // The current place is passed so that ambiguous words pick what lies here.
            obj_ptr = MapNounToObject(noun, cp);
            // Also catches nouns that map to the placeholder object.
            if (ob[obj_ptr].room != cp)
            {
                szActionDescription +=
                    "You don't see it here.\n";
                return;
            }

            /* Take the specific object */

            szActionDescription += "Ok\n";
            // Setting the room to 20 is all that carrying takes.
            ob[obj_ptr].room = 20;

        }	/* end verb_take() */


        /*	verb_inventory -- Lists everything the player is holding */

        void verb_inventory()
        {
            bool foundAtLeastOneItem;
            int rowLength;

            szActionDescription +=
                    "You are currently holding the following:\n";

            // Describe the items held 
            {
                foundAtLeastOneItem = false;
                rowLength = 0;

                // Starts at 0, but the placeholder stays in room 0 and never matches.
                for (int obj_ptr = 0;
                     obj_ptr < ob.Length;
                     obj_ptr++)
                {
                    if (ob[obj_ptr].room == 20)
                    {
                        foundAtLeastOneItem = true;
                        // Same 77-character wrapping as show_room, applied to the action log.
                        if ((ob[obj_ptr].name.Length + rowLength) > 77)
                        {
                            szActionDescription = szActionDescription + "\n";
                            rowLength = 0;
                        }
                        szActionDescription = szActionDescription
                            + ob[obj_ptr].name + ".  ";
                        rowLength += ob[obj_ptr].name.Length + 3;
                    }
                }

                // The closing "\n" below ends the line whether or not anything was listed.
                if (foundAtLeastOneItem == false)
                    szActionDescription += "Nothing at all";

                szActionDescription += "\n";
            }


            // A worn bag stays at 20 and is already in the list above; this line only adds that it
            // is being worn.
            if (wearingBag)
            {
                szActionDescription +=
                    "(You're wearing the "
                    + ob[1].name
                    + ".)\n";
            }

        }	/* end verb_inventory() */

        /*	verb_drop -- Handles player dropping objects */

        void verb_drop(NounType noun)
        {
            int obj_ptr;

            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            // Same NORT to UP range test as verb_take.
            if ((noun >= NounType.NORT)
                && (noun <= NounType.UP))
            {
                szActionDescription += "Oh, just drop it.\n";
                return;
            }

            /* Allow player to fool with their own body */

            if (noun == NounType.DOWN)
            {
                // Compares the whole typed verb, so only PUT DOWN gets this reply; DROP DOWN and P
                // DOWN get the other one.
                if (verb_str.ToUpper() == "PUT")
                {
                    szActionDescription += "You're ugly and your mother dresses you funny.\n";
                }
                else
                {
                    szActionDescription +=
                        "You flatten yourself against the ground, then get back up, embarrassed.\n";
                }

                return;
            }

            // Passing 20 makes ambiguous words pick the carried version.
            obj_ptr = MapNounToObject(noun, 20);

            if (ob[obj_ptr].room != 20)
            {
                szActionDescription +=
                    "You aren't holding it.\n";
                return;
            }

            szActionDescription += "Ok\n";

            // The object goes to the current place. wearingBag is not changed here.
            ob[obj_ptr].room = cp;

        }	/* end verb_drop() */

        /*	verb_look -- examine something closer */

        void verb_look(NounType noun)
        {
            // Cases that break fall through to "You see nothing special." at the end, and cases
            // that return print their own text. Nouns without a case also get the default.
            switch (noun)
            {
                /* LOOK cues "look around" */

                case NounType.none:
                case NounType.WALL:

                    // In the tool room, while no drilled hole is present and the north exit has
                    // not been sawn open, LOOK or LOOK WALL hints at the boarded-up wall. Once the
                    // saw sets the exit to 4, the hint stops.
                    if ((cp == 3) && (ob[22].room == 0))
                    {
                        if (p[cp].exit[0] != 4)
                        {
                            szActionDescription
                                += "The north wall looks like it used to have an"
                                 + " exit, but it was boarded up\n"
                                 + "some time in the past.\n";
                            return;
                        }
                    }

                    break;

                case NounType.META: case NounType.ROD:
                    // The rod can be examined when it lies here or is carried.
                    if ((ob[4].room != cp) && (ob[4].room != 20))
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription
                        += "It has a place for a connection at one end.\n";
                    return;

                case NounType.THER: case NounType.UNDI:	/* "undies" */
                    break;

                case NounType.BOTT:
                    // The nitroglycerin takes precedence, as in MapNounToObject, and counts
                    // whether carried or here.
                    if ((ob[17].room == cp) || (ob[17].room == 20))
                    {
                        szActionDescription
                            += "It seals the nitro from shaking.\n";
                        return;
                    }
                    if ((ob[6].room != cp) && (ob[6].room != 20))
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription
                        += "It contains lye soap.\n";
                    return;

                /* GRAT verb check */
                case NounType.GRAT:
                    if (ob[15].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    // Once the shaft exists in place 6, the grate gets only the default text.
                    if (ob[25].room == 6)
                    {
                        break;  // Drop to default
                    }
                    szActionDescription
                        += "It seems to be covering a long, dark shaft.\n";
                    return;

                /* CLAW verb check */
                case NounType.CLAW:
                    if ((ob[12].room != cp) && (ob[12].room != 20))
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription +=
                        "It is of solid construction, as if it were one "
                        + "end of a "
                        + "crowbar.\n";
                    return;

                /* TOIL verb check */
                case NounType.TOIL:
                    // The toilet can never be carried, so it must be in this place.
                    if (ob[16].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription
                        += "It is on the ceiling.\n";
                    return;

                case NounType.WIND: 
                    break;

            } /* end switch (noun) */

            /* Default verb_look printout. */

            szActionDescription
                += "You see nothing special.\n";

        }	/* end verb_look() */


        /*	verb_open -- handles OPEN and UNSCREW verbs */

        void verb_open(NounType noun)
        {
            /* Syntax checking: "OPEN" */

            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            /* Handle opening and closing of suitcase */

            if ((noun == NounType.SUIT) || (noun == NounType.CASE))
            {
                // If the open suitcase is already here or carried, nothing changes.
                if ((ob[3].room == cp) || (ob[3].room == 20))
                {
                    szActionDescription += "It already is.\n";
                    return;
                }

                if ((ob[2].room != 20) && (ob[2].room != cp))
                {
                    szActionDescription
                        += "You don't see it here.\n";
                    return;
                }

                // The open suitcase takes the closed one's room, so opening a carried suitcase
                // leaves the open one carried.
                ob[3].room = ob[2].room;
                ob[2].room = 0;

                // The rod and undies drop only on the first opening, while the undies are still at
                // 0; the rod goes back to 0 when it becomes the crowbar, the undies never do.
                if (ob[5].room == 0)
                {
                    // The rod and undies land in the current place, even when the suitcase was
                    // opened while carried.
                    szActionDescription += "Something fell to the floor.\n";
                    ob[4].room = cp;
                    ob[5].room = cp;
                }
                else
                    szActionDescription += "Ok\n";

                return;

            }

            /* Handle access to ceiling network */

            if (noun == NounType.GRAT)
            {
                if (ob[15].room != cp)
                {
                    szActionDescription
                        += "You don't see it here.\n";
                    return;
                }

                if (ob[25].room == 6)
                {
                    szActionDescription += "It already is.\n";
                    return;
                }

                // Asks for the tool in a modal window. ShowDialog returns when that window closes,
                // for example when Return is pressed in it.
                WithWhatPrompt withWhatPrompt = new WithWhatPrompt();
                withWhatPrompt.PromptText = verb_str + " with what?";
                withWhatPrompt.ShowDialog();

                // The reply must begin with SCRE or DRIV in any case; replies shorter than four
                // characters fail, so "screwdriver" works but "scr" does not.
                if ((withWhatPrompt.Response.Length < 4)
                    || ((withWhatPrompt.Response.Substring(0, 4).ToUpper() != "SCRE")
                    && (withWhatPrompt.Response.Substring(0, 4).ToUpper() != "DRIV")))
                {
                    szActionDescription += "It remains closed.\n";
                    return;
                }

                // The right word alone is not enough; the screwdriver must also be carried.
                if (ob[8].room != 20)
                {
                    szActionDescription += "You don't have one.\n";
                    return;
                }

                szActionDescription += "It worked!\n";

                // The shaft appears where the grate is, and GO SHAF then leads to place 8.
                ob[25].room = cp;

                return;
            }

            /* Handle opening of window */
            
            if (noun == NounType.WIND)
            {
                // Window states are checked as broken, then open, then closed, so only a closed
                // window reaches the prompt.
                if (ob[28].room == cp)
                {
                    szActionDescription += "It is permanently broken open.\n";
                    return;
                }

                if (ob[19].room == cp)
                {
                    szActionDescription += "It already is.\n";
                    return;
                }

                if (ob[18].room != cp)
                {
                    szActionDescription
                        += "You don't see it here.\n";
                    return;
                }

                WithWhatPrompt withWhatPrompt = new WithWhatPrompt();
                withWhatPrompt.PromptText = verb_str + " with what?";
                withWhatPrompt.ShowDialog();

                // Accepts exactly "bar" in any case, or any reply starting with CROW; "crowbar"
                // passes but "bars" does not.
                if ((withWhatPrompt.Response.ToUpper() != "BAR")
                    && ((withWhatPrompt.Response.Length < 4)
                    || (withWhatPrompt.Response.Substring(0, 4).ToUpper() != "CROW")))
                {
                    szActionDescription += "It remains closed.\n";
                    return;
                }

                if (ob[27].room != 20)
                {
                    szActionDescription += "You aren't holding it.\n";
                    return;
                }

                szActionDescription +=
                    "It cracks open stubbornly, then bursts forth with water "
                    + "from the surrounding\nocean.\n";
                // Swaps the closed window for the open one in this place. show_room then floods
                // the room unless the bag is worn.
                ob[18].room = 0;
                ob[19].room = cp;

                return;
            }
            
            // Reached by every noun that has no opening rule.
            szActionDescription
                += "I don't see how to "
                + verb_str
                + " such a thing.\n";
            return;

        }	/* end verb_open() */

        /*	verb_drill -- "drill" is one way to "pierce" access network */

        void verb_drill()
        {
            // The hand drill must be carried.
            if (ob[7].room != 20)
            {
                szActionDescription
                    += "You have nothing to drill with.\n";
                return;
            }

            // Works only in the tool room, only once, and only while its north exit is still
            // closed; otherwise nothing changes.
            if (cp != 3
                || ob[22].room == cp
                || p[cp].exit[0] == 4)
            {
                szActionDescription += "Nothing happened.\n";
                return;
            }

            szActionDescription
                += "Your drill seems to have penetrated.\n";
            // This small hole is what verb_saw needs next.
            ob[22].room = cp;

        }	/* end verb_drill() */

        /*	verb_press -- used to press buttons */

        void verb_press(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.BUTT)
            {
                // The noun is repeated as typed in the refusal.
                szActionDescription
                    += "You can't "
                    + verb_str
                    + " a "
                    + noun_str
                    + ".\n";
                return;
            }

            if (ob[24].room != cp)
            {
                szActionDescription
                    += "You don't see it here.\n";
                return;
            }

            // Pressing the button where it lies always ends the game.
            szActionDescription
                += "The propellers have started!  You're ground to pieces!\n";
            adventure_over();

        }	/* end verb_press() */

        /*	verb_wear -- "wear" bag */

        void verb_wear(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if ((noun != NounType.PLAS) && (noun != NounType.BAG))
            {
                szActionDescription += "I have a feeling it wouldn't look good on you.\n";
                return;
            }

            if (wearingBag)
            {
                szActionDescription += "You already are.\n";
                return;
            }

            // The bag must be carried to be put on.
            if (ob[1].room != 20)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }

            szActionDescription += "Ok -- very becoming!\n";
            // Only the flag changes; the bag stays at 20.
            wearingBag = true;

        }	/* end verb_wear() */


        /*	verb_turn -- used to turn VALV(E) */

        void verb_turn(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            /* verb_turn check */

            if ((noun != NounType.SHUT) && (noun != NounType.VALV))
            {
                szActionDescription += "I don't know how to turn such a thing.\n";
                return;
            }

            // The valve stays turned, so a second attempt stops here before the location check.
            if (turnedValve)
            {
                szActionDescription += "Already been done.\n";
                return;
            }

            if (ob[21].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            WithWhatPrompt withWhatPrompt = new WithWhatPrompt();
            withWhatPrompt.PromptText = verb_str + " with what?";
            withWhatPrompt.ShowDialog();

            // The reply must begin with PIPE or WREN in any case, and must be at least four
            // characters long.
            if ((withWhatPrompt.Response.Length < 4)
                || ((withWhatPrompt.Response.Substring(0, 4).ToUpper() != "PIPE")
                && (withWhatPrompt.Response.Substring(0, 4).ToUpper() != "WREN")))
            {
                szActionDescription += "It remains unturned.\n";
                return;
            }

            if (ob[29].room != 20)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }

            szActionDescription += "Ok -- the steam above you abruptly stops.\n";
            // From now on, move_dir allows the up exit from place 18.
            turnedValve = true;

        }	/* end verb_turn() */

        /*	verb_saw -- call "keyhole(saw)" recognition */

        void verb_saw()
        {
            if (ob[9].room != 20)
            {
                szActionDescription += "You have nothing to saw with.\n";
                return;
            }

            /* verb_saw check */

            if (ob[22].room != cp)
            {
                // Only verb_drill, in place 3, creates the hole this needs.
                szActionDescription +=
                    "A keyhole saw requires a small hole.\n";
                return;
            }

            szActionDescription += "It worked!  A passage now leads north.\n";
            // Sets the tool room's north exit to the shed, place 4, and uses up the hole.
            // verb_drill and LOOK WALL then read this exit value to tell that the wall is already
            // open.
            p[cp].exit[0] = 4;
            ob[22].room = 0;

        }	/* end verb_saw() */

        /*	verb_go -- likely the biggest object here after verb_look() */

        void verb_go(NounType noun)
        {
            /* Syntax checking */

            switch (noun)
            {
                case NounType.none:
                    verb_what();
                    return;

                case NounType.HATC:
                    if (ob[11].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    // The hatch leads to the air pocket, place 9, without using an exit; place 9's
                    // up exit leads back to 7.
                    cp = 9;
                    return;

                case NounType.TOIL:
                    if (ob[16].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription +=
                        "You'll have a tough time answering nature's call "
                        + "when the toilet is on the\n"
                        + "ceiling!\n";
                    return;

                case NounType.WIND:
                    // The broken window in place 16 leads to sea place 15, and the open window
                    // leads to 14. Both are water, so show_room then drowns the player unless the
                    // bag is worn.
                    if (ob[28].room == cp)
                    {
                        cp = 15;
                        return;
                    }

                    if (ob[18].room == cp)
                    {
                        szActionDescription
                            += "The window is closed.\n";
                        return;
                    }

                    if (ob[19].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    cp = 14;

                    return;

                case NounType.WALL: case NounType.FLAM:
                    if (ob[20].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    // Entering the flames always ends the game; throwing the undies at them
                    // removes them first.
                    szActionDescription +=
                        "You didn't make it through.  "
                        + "You are burned to a pile of ashes.\n";
                    adventure_over();

                    return;

                case NounType.HOLE:
                    // The drilled hole is too small to go through; the escape needs the room where
                    // the ceiling was chopped.
                    if (ob[22].room == cp)
                    {
                        szActionDescription +=
                            "Don't you think it'd be a taut squeeze?\n";
                        return;
                    }

                    if (ob[23].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    // Leaving through the chopped hole is the winning move; adventure_over still
                    // ends input.
                    szActionDescription +=
                        "You crawl through the hole out into daylight.\n"
                        + "Fantastic!  You're the sole survivor of this"
                        + " \"Disaster\"!!\n";
                    adventure_over();

                    return;

                case NounType.SHAF:
                    if (ob[25].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    // The shaft leads to the bathroom, place 8.
                    cp = 8;

                    return;

                case NounType.CORR:
                    if (ob[26].room != cp)
                    {
                        szActionDescription
                            += "You don't see it here.\n";
                        return;
                    }

                    // The corridor left by the quenched flames leads to place 18.
                    cp = 18;
                    return;

                case NounType.NORT: case NounType.SOUT:
                case NounType.EAST: case NounType.WEST:
                case NounType.UP: case NounType.DOWN:
                    // Uses enum order: NORT minus NORT is 0, up to DOWN giving 5, the same exit
                    // indices that N to D use.
                    move_dir((int)noun - (int)NounType.NORT);
                    return;

            }

            // Every other noun, repeated as typed.
            szActionDescription
                += "You can't go to a " + noun_str + ".\n";

        }	/* end verb_go() */

        /*	verb_light -- try and light the wall of fire */

        void verb_light()
        {
            // The lighter must be carried.
            if (ob[13].room != 20)
            {
                szActionDescription += "You have nothing to light.\n";
                return;
            }

            szActionDescription += "Flick!.\n";

            // Checked before the dropped case, so carrying the nitroglycerin while lighting always
            // ends the game.
            if (ob[17].room == 20)
            {
                szActionDescription +=
                    "You were holding the nitro!  You're blown to shards!!\n";
                adventure_over();
                return;
            }

            if (ob[17].room == cp)
            {
                // Nitroglycerin lying in the place explodes and leaves play.
                szActionDescription += "BOOM!\n";
                ob[17].room = 0;

                if (ob[16].room == cp)
                {
                    // The toilet exists only in place 8, so this removes it, gives place 8 an up
                    // exit to place 13 and drops the wrench here. SaveGame stores this exit as
                    // p[8].exit[4].
                    szActionDescription += "The explosion destroyed the" +
                       " toilet, made a hole in the ceiling, and caused\n"
                       + "something to fall out!\n";
                    ob[16].room = 0;
                    p[cp].exit[4] = 13;
                    ob[29].room = cp;
                }
            }

        }	/* end verb_light() */

        /*	verb_flush -- Call things into finality */

        void verb_flush()
        {
            // Flushing kills only under the toilet; elsewhere there is nothing to flush.
            if (ob[16].room != cp)
            {
                szActionDescription += "You can't do that ... yet!\n";
                return;
            }

            szActionDescription +=
                "The toilet was on the ceiling!  Tons of raw sewage crush"
                + " you to death!!\n";
            // Flushing under the toilet always ends the game.
            adventure_over();
        }	/* end verb_flush() */

        /*	verb_throw -- Similar to verb_drop, but there are exceptions */

        void verb_throw(NounType noun)
        {
            if (noun == NounType.UP)
            {
                // THROW UP is handled before any object lookup.
                szActionDescription += "Barf!\n";
                return;
            }

            /*verb_throw exceptions */

            if (((noun == NounType.THER) || (noun == NounType.UNDI))
                && (ob[5].room == 20)
                && (ob[20].room == cp))
            {
                // Throwing the carried undies where the flames are drops them here, removes the
                // flames and reveals the corridor, which GO CORR follows to place 18. Any other
                // throw is handled as a drop.
                ob[5].room = cp;
                szActionDescription +=
                    "Hmmm ... the \"Thermal\" evidently meant fire retardant"
                    + " -- they put the fire out!\n";
                ob[20].room = 0;
                ob[26].room = cp;
                return;
            }

            /* wasn't an exception to the rule, drop the object */

            verb_drop(noun);

        }	/* end verb_throw() */

        /*	verb_chop -- fun route to escape...only problem is getting the
    location right... */

        void verb_chop()
        {
            // The axe must be carried.
            if (ob[10].room != 20)
            {
                szActionDescription += "Chopping requires karate.  Or an axe.\n";
                return;
            }

            // Works only in the propeller room, place 19, and only once.
            if (cp != 19
                || ob[23].room == cp)
            {
                szActionDescription += "Nothing happened.\n";
                return;
            }

            szActionDescription += "You've chopped a hole in the ceiling, which"
             + " has bright, yellowish light pouring\n"
             + "through.\n";
            // GO HOLE needs this chopped hole to win.
            ob[23].room = cp;

        }	/* end verb_chop() */

        /*	verb_connect -- Used to connect the metal claw and metal rod to
    create a crowbar. */

        void verb_connect()
        {
            // The claw and the rod may each be carried or lying here.
            if (((ob[12].room != 20) && (ob[12].room != cp))
                || ((ob[4].room != 20) && (ob[4].room != cp)))
            {
                szActionDescription += "Sorry, but something is missing.\n";
                return;
            }

            szActionDescription += "Ok\n";

            ob[12].room = 0;
            ob[4].room = 0;
            // Both parts leave play, and the crowbar goes straight into the inventory without
            // verb_take's limit on carried objects.
            ob[27].room = 20;

        }	/* end verb_connect() */

        /*	verb_swim -- You must be in a) the water and above ground
    or b) in the pocket of air */

        void verb_swim()
        {
            // Water means places 14 to 16, or a place holding the open window; anywhere else,
            // including the air pocket, gets the refusal.
            if ((cp < 14) || (cp > 16))
                if (ob[19].room != cp)
                {
                    szActionDescription
                        += "I think swimming is best performed in water.\n";
                    return;
                }

            szActionDescription += "You already are swimming.\n";

        }	/* end verb_swim() */

        /*	verb_score -- a little self-promotion... */

        void verb_score()
        {
            szActionDescription +=
            "In this game there's no score.\n"
                + "Either you make it out of the Poseidon alive or ...\n";
        }	/* end verb_score() */

        /*	verb_make -- "make"/"mix" to create nitroglycerin */

        void verb_make()
        {
            // The bottle and the capsule may each be carried or lying here.
            if ( ( (ob[6].room != 20) && (ob[6].room != cp) ) ||
                ( (ob[14].room != 20) && (ob[14].room != cp) ) )
            {
                szActionDescription += "Sorry, but something is missing.\n";
                return;
            }

            szActionDescription += "Ok\n";

            ob[6].room = 0;
            ob[14].room = 0;
            // The nitroglycerin is always created in the inventory, so lighting the lighter ends
            // the game until it has been dropped.
            ob[17].room = 20;

        }	/* end verb_make() */

        /*	verb_help -- Reports portions of the context-sensitive help system */

        void verb_help()
        {
            szActionDescription
                += "Sorry, I can only describe what you see.\n";
        }

        /*	verb_remove -- Call about "bag" */

        void verb_remove(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            // Nouns other than the bag, and a bag that is not being worn, get the same reply.
            if (((noun != NounType.PLAS) && (noun != NounType.BAG))
                || (wearingBag == false))
            {
                szActionDescription += "You aren't wearing it.\n";
                return;
            }

            szActionDescription += "Ok\n";
            // The bag stays carried.
            wearingBag = false;

        }

        /*
            verb_close -- Handles CLOSE and SHUT verbs */

        void verb_close(NounType noun)
        {
            /* "CLOSE"/"SHUT" */

            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            /* Handle closing of window */

            if (noun == NounType.WIND)
            {
                if (ob[28].room == cp)
                {
                    szActionDescription += "It is permanently broken open.\n";
                    return;
                }

                if (ob[18].room == cp)
                {
                    szActionDescription += "It already is.\n";
                    return;
                }

                if (ob[19].room != cp)
                {
                    szActionDescription +=
                        "You don't see it here.\n";
                    return;
                }

                szActionDescription += "Ok\n";
                // Swaps the open window back to the closed one in the same place, so the room no
                // longer counts as flooded.
                ob[18].room = ob[19].room;
                ob[19].room = 0;

                return;
            }

            /* Handle closing and opening of suitcase */

            if ((noun == NounType.SUIT) || (noun == NounType.CASE))
            {
                if ((ob[2].room == cp) || (ob[2].room == 20))
                {
                    szActionDescription += "It already is.\n";
                    return;
                }

                if ((ob[3].room != cp) && (ob[3].room != 20))
                {
                    szActionDescription
                        += "You don't see it here.\n";
                    return;
                }

                szActionDescription += "Ok\n";
                // The closed suitcase takes the open one's room, carried or here; the rod and
                // undies are not put back.
                ob[2].room = ob[3].room;
                ob[3].room = 0;
                return;
            }

            szActionDescription
                += "I don't see how to "
                + verb_str
                + " such a thing.\n";
            return;

        }	/* end verb_close() */

        /// <summary>
        /// Writes the state as plain text, one value per line: the 30 object rooms, the two exits
        /// the game can change (place 3 north and place 8 up), cp, the two flags and the turn
        /// count, 36 lines in all. verb_load reads them back in exactly this order.
        /// </summary>
        internal void SaveGame()
        {
            // Does nothing once adventure_over has hidden the box, that is, after the game has
            // ended.
            if (textBox1.Visibility != Visibility.Visible)
                return;

            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.DefaultExt = ".sav";
            saveFile.Filter = "Save files (.sav)|*.sav";

            // The file is written only when the dialog returns true.
            bool? result = saveFile.ShowDialog();

            // Process save file dialog box results 
            if (result.HasValue && result.Value == true)
            {
                // Save document
                string path = saveFile.FileName;

                StreamWriter outFile;
                try
                {
                    outFile = new StreamWriter(path);
                }
                catch (Exception exc)
                {
                    // SaveGame does not redraw, so when started from the menu this error appears
                    // in the log at the next repaint.
                    szActionDescription += "Error creating file \"" + path + "\":\n"
                        + exc.Message + "\n";
                    return;
                }

                for (int j = 0; j < ob.Length; j++)
                {
                    outFile.WriteLine(ob[j].room);
                }

                outFile.WriteLine(p[3].exit[0]);
                outFile.WriteLine(p[8].exit[4]);
                outFile.WriteLine(cp);
                // A bool is written as "True" or "False", which bool.Parse accepts when loading.
                outFile.WriteLine(wearingBag);
                outFile.WriteLine(turnedValve);
                outFile.WriteLine(turnsRemaining);

                outFile.Flush();
                outFile.Close();
            }
        }

        void verb_save()
        {
            // input_command has already used a turn for SAVE, so adding it back makes saving free,
            // and the saved count is the value from before the command.
            if (turnsRemaining > 0)
                turnsRemaining = turnsRemaining + 1;

            SaveGame();
        }

        /// <summary>
        /// Entry point used by the menu and the Insert key.
        /// </summary>
        internal void LoadGame()
        {
            if (verb_load())
            {
                // A successful load after the game has ended shows the input box again and
                // re-enables the save menu, so play resumes.
                if (textBox1.Visibility != Visibility.Visible)
                {
                    textBox1.Visibility = Visibility.Visible;
                    textBox1.Focus();
                    if (owner != null)
                        owner.EnableSaveGameMenuItem(true);
                }
            }
            // Runs even when loading failed or was cancelled. It describes the loaded place, which
            // can trigger the drowning check at once.
            show_room();
            InvalidateVisual();
        }

        bool verb_load()
        {
            // Returns true only when a whole save has been read; cancelling the dialog returns
            // false and changes nothing.
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = ".sav";
            openFile.Filter = "Save files (.sav)|*.sav";

            bool? result = openFile.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                string path = openFile.FileName;

                StreamReader inFile;
                try
                {
                    inFile = new StreamReader(path);
                }
                catch (Exception exc)
                {
                    // If the file cannot be opened, the game state is left unchanged.
                    szActionDescription += "Could not open \"" + path + "\":\n"
                        + exc.Message + "\n";
                    return false;
                }

                try
                {
                    // Must match SaveGame's order exactly. A missing line makes ReadLine return
                    // null, which int.Parse rejects with an exception.
                    for (int j = 0; j < ob.Length; j++)
                    {
                        ob[j].room = int.Parse(inFile.ReadLine());
                    }

                    p[3].exit[0] = int.Parse(inFile.ReadLine());
                    p[8].exit[4] = int.Parse(inFile.ReadLine());
                    cp = int.Parse(inFile.ReadLine());
                    wearingBag = bool.Parse(inFile.ReadLine());
                    turnedValve = bool.Parse(inFile.ReadLine());
                    turnsRemaining = int.Parse(inFile.ReadLine());

                    inFile.Close();

                    return true;
                }
                catch (Exception exc)
                {
                    // Values read before the failure stay in place, so the game is ended; only a
                    // later successful LoadGame resumes play.
                    szActionDescription += "Error reading \"" + path + "\":\n"
                        + exc.Message + "\n";
                    inFile.Close();
                    adventure_over();
                    return false;
                }
            }

            return false;

        }

        /// <summary>
        /// Hiding the input box ends play: DrawContents stops drawing the prompt, SaveGame does
        /// nothing, and only a successful LoadGame shows the box again.
        /// </summary>
        void adventure_over()
        {
            textBox1.Visibility = Visibility.Hidden;
            // owner is null until MainWindow has set it.
            if (owner != null)
                owner.EnableSaveGameMenuItem(false);
            szActionDescription += "\n\nThe adventure has ended.\n\n";
        }
    }
}
