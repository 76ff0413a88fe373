/*
 * Checks the exact line BoardLayout.parsed builds by enabling rows on a fresh layout and comparing
 * whole strings: rows joined by '$', each TYPE@VALUE with comma-separated options after a second
 * '@'.
 */
using PitBoardManager.Models;
using Xunit;

namespace PitBoardManager.Tests
{
    /// <summary>
    /// The line BoardLayout.parsed sends to the board.
    /// </summary>
    public class BoardLayoutTests
    {
        [Fact]
        public void TextRowSendsItsOptionsAndDisabledRowsArePlaceholders()
        {
            // Disabled rows 0, 2 and 3 are each expected as "TXT@ " without options.
            var layout = new BoardLayout();
            layout.rows[1].enabled = true;
            layout.rows[1].value = "P1";
            layout.rows[1].color = "red";
            layout.rows[1].size = "small";
            layout.rows[1].style = "bold";
            layout.rows[1].align = "center";
            layout.rows[1].bgcolor = "bgblue";

            Assert.Equal("TXT@ $TXT@P1@red,small,bold,center,bgblue$TXT@ $TXT@ ", layout.parsed);
        }

        [Fact]
        public void FlagAndImageRowsSendBackgroundAndPadding()
        {
            // Unset bgcolor and padding on row 0 come out as the defaults bgblack and 0.
            var layout = new BoardLayout();
            layout.rows[0].enabled = true;
            layout.rows[0].type = "FLG";
            layout.rows[0].value = "GREEN";
            layout.rows[3].enabled = true;
            layout.rows[3].type = "IMG";
            layout.rows[3].value = "LOGO";
            layout.rows[3].bgcolor = "bgred";
            layout.rows[3].padding = "2";

            Assert.Equal("FLG@GREEN@bgblack,0$TXT@ $TXT@ $IMG@LOGO@bgred,2", layout.parsed);
        }

        [Fact]
        public void EmptyValueIsSentAsTwoSpaces()
        {
            var layout = new BoardLayout();
            // No value is set, so two spaces fill its place before the default options.
            layout.rows[2].enabled = true;

            Assert.Equal("TXT@ $TXT@ $TXT@  @white,normal,regular,left,bgblack$TXT@ ", layout.parsed);
        }

        [Fact]
        public void OnlyFirstRowEnabledHasNoTrailingSeparator()
        {
            var layout = new BoardLayout();
            layout.rows[0].enabled = true;
            layout.rows[0].value = "LAP";

            // Unlike the first test, no placeholders follow row 0 here.
            Assert.Equal("TXT@LAP@white,normal,regular,left,bgblack", layout.parsed);
        }

        [Fact]
        public void NoRowEnabledClearsTheBoard()
        {
            // Nothing enabled yields a clear command, not four placeholders.
            Assert.Equal("CONF@CLEAR_DATA", new BoardLayout().parsed);
        }
    }
}
