/*
 * Checks the engine's Lua-facing jobs end to end. Each test writes a script, and sometimes a
 * strings table, into a Game. It then waits for an expected row and asserts on text, colour escape
 * codes, tmux state, written files or the exit line. In the captured rows each ASCII character of
 * text is followed by a space, while a wide character fills its two columns. Points and lines land
 * at column twice x. Symbol arguments index the symbol table from zero, so with "#*" index 0 draws
 * "#" and index 1 draws "*".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace CGE.Tests
{
    /// <summary>
    /// One test a job of the engine, each running the built program on its own entry.lua; the
    /// symbol table is "#*" unless a test says otherwise.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Starts the SGR colour sequences that appear in captures taken with colours on.
        /// </summary>
        private const string Esc = "\u001b";

        [Fact]
        public void StartRunsEntryScriptAndCallsItsCallbacks()
        {
            using (Game game = new Game(@"
local inits, loops = 0, 0
function gameInit() inits = inits + 1 set({title = 'start', speed = 20}) end
function gameLoop()
    loops = loops + 1
    drawText(inits .. ' ' .. loops, {x = 0, y = 1, width = 20, height = 1})
end
function keypress(key) drawText('key' .. key, {x = 0, y = 2, width = 20, height = 1}) end"))
            {
                // "1 10" drawn as spaced text reads "1   1 0". So this waits until gameInit has
                // run once and gameLoop at least ten times.
                string[] rows = game.Screen(r => r[1].StartsWith("1   1 0"));
                Assert.StartsWith("1   1 0", rows[1]);
                // The shell's "before" line is gone, so the program cleared the screen before
                // drawing.
                Assert.DoesNotContain(rows, r => r.Contains("before"));
                // A cursor_flag of 0 means the program hid the terminal cursor.
                Assert.Equal("0", game.Show("#{cursor_flag}"));
                game.Keys("a");
                // The key typed as "a" reaches keypress as "A".
                Assert.StartsWith("k e y A", game.Screen(r => r[2].StartsWith("k e y"))[2]);
            }
        }

        [Fact]
        public void UndefinedCallbacksAreSkipped()
        {
            using (Game game = new Game(@"
function gameInit() set({title = 't', speed = 20}) drawText('ready', {x = 0, y = 0, width = 9, height = 1}) end"))
            {
                game.Screen(r => r[0].StartsWith("r e a d y"));
                game.Keys("ab");
                Thread.Sleep(1000);
                // With gameLoop and keypress both undefined, a second after the key presses the
                // program still has not printed an EXIT line.
                Assert.DoesNotContain(game.Screen(r => true), r => r.Contains("EXIT"));
            }
        }

        [Fact]
        public void ClsAndDrawingTakeTheirColourAndRestoreTheOneBefore()
        {
            using (Game game = new Game(@"
function gameInit()
    cls('Blue')
    drawText('ab', {x = 1, y = 1, width = 5, height = 1, color = 'Red'})
    drawText('cd', {x = 5, y = 1, width = 5, height = 1})
end"))
            {
                string row = game.Screen(r => r[1].Contains("c d"), true)[1];
                // Code 104 is the bright blue background set by cls.
                Assert.Contains(Esc + "[104m", row, StringComparison.Ordinal);
                // 'ab' is wrapped in bright red (91) and then default foreground (39), so 'cd' is
                // drawn in the colour that was set before.
                Assert.Contains(Esc + "[91ma b " + Esc + "[39m", row, StringComparison.Ordinal);
            }
        }

        [Fact]
        public void UnknownColourNamesFallBackToTheForeground()
        {
            using (Game game = new Game(@"
function gameInit()
    cls('Blue')
    cls('NoSuchColour')
    drawPoint(0, {x = 0, y = 0, color = 'NoSuchColour'})
    drawText('ab', {x = 1, y = 0, width = 5, height = 1})
end"))
            {
                string row = game.Screen(r => r[0].Contains("a b"), true)[0];
                Assert.StartsWith("#", row);
                // No escape code at all means unknown names in cls and drawPoint leave default
                // colours in place.
                Assert.DoesNotContain(Esc, row, StringComparison.Ordinal);
            }
        }

        [Fact]
        public void DrawPointPlacesTheSymbolAtColumnTwiceX()
        {
            using (Game game = new Game("function gameInit() drawPoint(1, {x = 3, y = 5}) end"))
            {
                string[] rows = game.Screen(r => r[5].Contains("*"));
                // Six spaces then the symbol: x = 3 maps to column 6, and index 1 is "*".
                Assert.Equal("      *", rows[5].TrimEnd());
            }
        }

        [Fact]
        public void DrawTextWrapsKeyOrLiteralTextIntoRows()
        {
            using (Game game = new Game(@"
function gameInit()
    drawText('greet', {x = 1, y = 1, width = 4, height = 2})
    drawText('a中b', {x = 0, y = 4, width = 9, height = 1})
end", "greet=hello world"))
            {
                string[] rows = game.Screen(r => r[4].Contains("b"));
                // 'greet' is a key in the strings table, so "hello world" is drawn. Width 4 splits
                // it as "hell", "o wo" and "rld", and height 2 drops "rld".
                Assert.Equal("  h e l l", rows[1].TrimEnd());
                Assert.Equal("  o   w o", rows[2].TrimEnd());
                Assert.Equal("", rows[3].Trim());
                // The wide character takes its two columns with no extra space, so "a 中b" ends at
                // column 4.
                Assert.Equal("a 中b", rows[4].TrimEnd());
            }
        }

        [Fact]
        public void EmptyWidthOrHeightDrawsNothing()
        {
            using (Game game = new Game(@"
function gameInit()
    drawText('gone', {x = 0, y = 0, width = 0, height = 1})
    drawText('gone', {x = 0, y = 1, width = 4, height = 0})
    drawLine(1, {x = 0, y = 2, width = 0, height = 3})
    drawText('done', {x = 0, y = 6, width = 4, height = 1})
end"))
            {
                string[] rows = game.Screen(r => r[6].StartsWith("d o n e"));
                // Rows 0 to 5 stay blank: zero width or zero height draws nothing, even for the
                // line that would cover rows 2 to 4.
                Assert.All(rows.Take(6), r => Assert.Equal("", r.Trim()));
            }
        }

        [Fact]
        public void FillRectWritesWidthSymbolsOnEachRow()
        {
            using (Game game = new Game("function gameInit() fillRect(0, {x = 1, y = 1, width = 3, height = 2}) end"))
            {
                string[] rows = game.Screen(r => r[2].Contains("#"));
                // Unlike drawPoint, fillRect puts its three symbols side by side from column 2 on
                // both rows.
                Assert.Equal(new[] { "", "  ###", "  ###", "" }, rows.Take(4).Select(r => r.TrimEnd()));
            }
        }

        [Fact]
        public void DrawRectDrawsTheBorderOnly()
        {
            using (Game game = new Game("function gameInit() drawRect(0, {x = 1, y = 1, width = 4, height = 4}) end"))
            {
                string[] rows = game.Screen(r => r[4].Contains("#"));
                // The top and bottom edges are four adjacent symbols from column 2. The side cells
                // sit at columns 2 and 8, the doubled x of 1 and 4, and the inside stays empty.
                Assert.Equal(new[] { "", "  ####", "  #     #", "  #     #", "  ####" }, rows.Take(5).Select(r => r.TrimEnd()));
            }
        }

        [Fact]
        public void DrawLineRunsFromTheFirstCellToTheLast()
        {
            using (Game game = new Game(@"
function gameInit()
    drawLine(0, {x = 0, y = 0, width = 3, height = 1})
    drawLine(1, {x = 4, y = 0, width = 1, height = 3})
    drawLine(0, {x = 6, y = 0, width = 3, height = 3})
    drawLine(1, {x = 10, y = 0, width = 5, height = 2})
end"))
            {
                string[] rows = game.Screen(r => r[2].Contains("#"));
                // Four lines are traced here. The first, from (0,0) to (2,0), gives columns 0, 2
                // and 4. The vertical one at x = 4 gives column 8 on rows 0 to 2. The diagonal
                // from (6,0) to (8,2) gives columns 12, 14 and 16, one row each. The last, from
                // (10,0) to (14,1), splits five cells into two on row 0 (columns 20 and 22) and
                // three on row 1 (24, 26 and 28).
                Assert.Equal("# # #   *   #       * *", rows[0].TrimEnd());
                Assert.Equal("        *     #         * * *", rows[1].TrimEnd());
                Assert.Equal("        *       #", rows[2].TrimEnd());
            }
        }

        [Fact]
        public void SetTitleAndSpeed()
        {
            using (Game game = new Game(@"
local loops = 0
function gameInit() set({title = 'name', speed = 20}) drawText('go', {x = 0, y = 0, width = 5, height = 1}) end
function gameLoop() loops = loops + 1 if loops == 20 then drawText('20', {x = 0, y = 1, width = 5, height = 1}) end end",
                "name=My Game"))
            {
                game.Screen(r => r[0].StartsWith("g o"));
                Stopwatch watch = Stopwatch.StartNew();
                game.Screen(r => r[1].StartsWith("2 0"));
                // At speed 20, twenty gameLoop calls must finish within two seconds of the first
                // frame appearing.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 2000);
                // The title 'name' is looked up in the strings table and becomes the tmux pane
                // title.
                Assert.Equal("My Game", game.Show("#{pane_title}"));
            }
        }

        [Fact]
        public void QuitEndsTheProgramWithExitCodeZero()
        {
            using (Game game = new Game(@"
function gameInit() drawText('ready', {x = 0, y = 0, width = 9, height = 1}) end
function keypress(key) if key == 'Q' then quit() end end"))
            {
                game.Screen(r => r[0].StartsWith("r e a d y"));
                game.Keys("q");
                string[] rows = game.Screen(r => r.Any(row => row.Contains("EXIT")));
                Assert.Contains(rows, r => r.Contains("EXIT=0"));
                // Matching "xception" catches both "Exception" and "exception" in any printed
                // trace.
                Assert.DoesNotContain(rows, r => r.Contains("xception"));
            }
        }

        [Fact]
        public void AbsentSymbolTableIsCreatedWithTheDefaultSet()
        {
            using (Game game = new Game("function gameInit() drawPoint(14, {x = 0, y = 0}) end", null, null))
            {
                // With both files absent, index 14 is the fifteenth and last default symbol.
                Assert.StartsWith("〓", game.Screen(r => r[0].StartsWith("〓"))[0]);
                Assert.Equal("☆★○●◇◆□■△▲※◎＃＆〓", File.ReadAllText(Path.Combine(game.Dir, "symbols.txt")));
            }
        }

        [Fact]
        public void StringsFileKeepsTrimmedKeysAndTheLaterOfTwo()
        {
            using (Game game = new Game(@"
function gameInit()
    drawText('a', {x = 0, y = 0, width = 9, height = 1})
    drawText('', {x = 0, y = 1, width = 9, height = 1})
    drawText('b', {x = 0, y = 2, width = 9, height = 1})
end", " a = one \nno equals sign\n=empty\nb=first\nb=second\n"))
            {
                string[] rows = game.Screen(r => r[2].Contains("s"));
                // Key and value are trimmed, so " a = one " gives "one". The "=empty" line does
                // not make the empty key draw "empty". Of the two b lines, the later one wins.
                Assert.Equal(new[] { "o n e", "", "s e c o n d" }, rows.Take(3).Select(r => r.TrimEnd()));
            }
        }
    }
}
