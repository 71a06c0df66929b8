/*
 * Implements an on-screen text console: a scrollback of output lines plus an editable input line
 * with a cursor and command history. TextConsole keeps the lines and input state and lays out rows
 * in Render. It calls the RenderText and GetTextSize hooks, which XNAConsole overrides to draw
 * with a SpriteFont and SpriteBatch. XNAConsole.HandleKey turns key presses into editing, history
 * or submit calls. A submitted line is echoed, raised through lineInputEvent and stored in
 * history. ReverseEnum supplies a newest-first view of the same line list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class TextConsole
    {
        private List<string> lines = new List<string>();
        protected float xOffset;
        protected float yOffset;
        /// <summary>
        /// The cursor is drawn during the first half of each period of this many milliseconds.
        /// </summary>
        private int cursorBlinkMS = 1000;
        private string currentInput = string.Empty;
        private List<string> history = new List<string>();
        /// <summary>
        /// This field indexes history, and history.Count means past the newest entry, where the
        /// input is blank.
        /// </summary>
        public int histPos = -1;
        public int histLength = 100;
        private bool writeUpwards;
        private bool writeLastFirst;
        private bool allowInput;
        /// <summary>
        /// A value of 0 or less keeps every line.
        /// </summary>
        private int linesToRetain;
        private DateTime startTime;
        /// <summary>
        /// Render iterates this field, which is either lines itself or a reversed live view of it,
        /// so new lines appear in either mode.
        /// </summary>
        private IEnumerable displayEnum;
        /// <summary>
        /// This is the cursor index into currentInput, from 0 to its length.
        /// </summary>
        private int currentInputPos;
        /// <summary>
        /// This is the vertical distance between rows, in the units passed to RenderText.
        /// </summary>
        public float lineSpacing;

        public TextConsole(float xOffset, float yOffset, float lineSpacing)
        {
            this.xOffset = xOffset;
            this.yOffset = yOffset;
            this.lineSpacing = lineSpacing;
            this.displayEnum = lines;
            this.startTime = DateTime.Now;
        }

        public event LineInputHandler lineInputEvent;
        public void OnLineInput(LineInputEventArgs e)
        {
            if (lineInputEvent != null)
            {
                // Handlers receive a new placeholder object as sender, not this console.
                lineInputEvent(new object(), e);
            }
        }

        public float XOffset
        {
            get { return xOffset; }
            set { xOffset = value; }
        }

        public float YOffset
        {
            get { return yOffset; }
            set { yOffset = value; }
        }

        public int LinesToRetain
        {
            get { return linesToRetain;}
            set { linesToRetain = value;}
        }

        public bool WriteUpwards
        {
            get { return writeUpwards; }
            set { writeUpwards = value; }
        }

        public bool WriteLastFirst
        {
            get { return writeLastFirst; }
            set 
            { 
                writeLastFirst = value;
                if (writeLastFirst)
                {
                    // The ReverseEnum wraps the same list rather than a copy, so later AddLine
                    // calls show up newest first.
                    displayEnum = new ReverseEnum(lines);
                }
                else
                {
                    displayEnum = lines;
                }
            }
        }

        public bool AllowInput
        {
            get { return allowInput; }
            set { allowInput = value; }
        }

        public void Clear()
        {
            lines.Clear();
        }

        public void AddLine(string text)
        {
            // Carriage returns are dropped and the text is split on line feeds, so "a\r\nb" adds
            // "a" and "b". Text with no newline adds one line.
            text = Regex.Replace(text, @"\r", "");
            string[] tokens = Regex.Split(text, @"\n");
            foreach (string s in tokens)
            {
                lines.Add(s);
                // The oldest line is trimmed after each added line. With a limit of 3 and 3 stored
                // lines, adding "x" removes the first line.
                if (linesToRetain > 0 && lines.Count > linesToRetain)
                {
                    lines.RemoveAt(0);
                }
            }
        }

        public void SetCurrentInput(string input)
        {
            currentInput = input;
            // The cursor moves to the end of the new text.
            currentInputPos = input.Length;
        }

        public void EndInputLine()
        {
            // The line is echoed with a ">" prompt before the event is raised, so handlers that
            // add output lines place them after the echo.
            AddLine(">" + currentInput);
            this.OnLineInput(new LineInputEventArgs(currentInput));
            history.Add(currentInput);
            // History navigation restarts below the newest entry.
            histPos = history.Count;
            SetCurrentInput(string.Empty);
        }

        public void Backspace()
        {
            if (currentInput.Length > 0 && currentInputPos > 0)
            {
                // Backspace removes the character left of the cursor and does nothing at position
                // 0.
                currentInput = currentInput.Remove(currentInputPos - 1, 1);
                currentInputPos--;
            }
        }

        public void InputMoveLeft()
        {
            if (currentInputPos > 0)
            {
                currentInputPos--;
            }
        }

        public void InputMoveRight()
        {
            if (currentInputPos < currentInput.Length)
            {
                currentInputPos++;
            }
        }

        public void HistoryUp()
        {
            // With history ["a","b"] and histPos 2, Up shows "b" and then "a", and further Up
            // presses stop at index 0.
            if (histPos > 0)
            {
                histPos--;
                SetCurrentInput(history[histPos]);
            }
        }

        public void HistoryDown()
        {
            if (histPos < history.Count)
            {
                histPos++;
                // Stepping past the newest entry clears the input line.
                if (histPos == history.Count)
                {
                    SetCurrentInput(string.Empty);
                }
                else
                {
                    SetCurrentInput(history[histPos]);
                }
            }
        }

        public void AddInputCharacter(char c)
        {
            // The character is inserted at the cursor, not appended, so editing mid-line works.
            currentInput = currentInput.Insert(currentInputPos, "" + c);
            currentInputPos++;
        }

        protected virtual void RenderText(string text, float xPos, float yPos)
        {
        }

        /// <summary>
        /// The base console measures all text as zero size, so its cursor sits at xOffset.
        /// </summary>
        protected virtual void GetTextSize(string text, out float textWidth, out float textHeight)
        {
            textWidth = textHeight = 0;
        }

        public virtual void Render()
        {
            int lineNum = 0;
            float lineStep = lineSpacing;
            // A negative step stacks rows upward from yOffset.
            if (writeUpwards)
            {
                lineStep = -lineStep;
            }
            // The input row takes row 0 and pushes the scrollback down one row.
            if (allowInput)
            {
                TimeSpan elapsed = DateTime.Now - startTime;
                RenderText(">" + currentInput, xOffset, (lineNum * lineStep) + yOffset);
                // With a 1000 ms period the cursor shows when elapsed % 1000 is under 500.
                if (elapsed.TotalMilliseconds%cursorBlinkMS < (cursorBlinkMS / 2))
                {
                    float cursorOffset, textHeight;
                    // The width of the prompt and the text before the cursor gives the cursor's x
                    // offset.
                    GetTextSize(">" + currentInput.Substring(0, currentInputPos), out cursorOffset, out textHeight);
                    RenderText("_", xOffset + cursorOffset, (lineNum * lineStep) + yOffset);
                }
                lineNum++;
            }

            foreach (string line in displayEnum)
            {
                // Empty lines are not drawn, but lineNum still advances, so they leave a blank
                // row.
                if (line != string.Empty)
                {
                    RenderText(line, xOffset, lineNum * lineStep + yOffset);
                }
                lineNum++;
            }
        }
    }

    public class XNAConsole : TextConsole
    {
        private SpriteFont font;
        private Color fontColor;
        private SpriteBatch spriteBatch;

        public XNAConsole(float xOffset, float yOffset, SpriteBatch spriteBatch, SpriteFont font, Color fontColor)
            : base(xOffset, yOffset, font.MeasureString("A").Y)
        {
            this.spriteBatch = spriteBatch;
            this.font = font;
            this.fontColor = fontColor;
        }

        /// <summary>
        /// Returns true when the key changed the console and false when it maps to no character.
        /// </summary>
        public bool HandleKey(Keys key, bool caps)
        {
            char character;
            switch (key)
            {
                case Keys.Enter:
                    EndInputLine();
                    return true;
                case Keys.Back:
                    Backspace();
                    return true;
                case Keys.Up:
                    HistoryUp();
                    return true;
                case Keys.Down:
                    HistoryDown();
                    return true;
                case Keys.Left:
                    InputMoveLeft();
                    return true;
                case Keys.Right:
                    InputMoveRight();
                    return true;
                default:
                    character = GetASCII(key, caps);
                    if (character != 0)
                    {
                        AddInputCharacter(character);
                        return true;
                    }
                    break;
            }
            
            return false;
        }

        public override void Render()
        {
            base.Render();
        }

        protected override void GetTextSize(string text, out float textWidth, out float textHeight)
        {
            Vector2 textSize = font.MeasureString(text);
            textWidth = textSize.X;
            textHeight = textSize.Y;
        }


        protected override void RenderText(string text, float xPos, float yPos)
        {
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos),
                fontColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Maps a key to the character it types. caps acts as shift, choosing the symbol on digit
        /// and punctuation keys. Unmapped keys give (char)0.
        /// </summary>
        private char GetASCII(Keys key, bool caps)
        {
            char character = (char)0;
            switch (key)
            {
                case Keys.D1:
                    if (caps) 
                        character ='!';
                    break;
                case Keys.D2:
                    if (caps) 
                        character ='@';
                    break;
                case Keys.D3:
                    if (caps) 
                        character ='#';
                    break;
                case Keys.D4:
                    if (caps) 
                        character ='$';
                    break;
                case Keys.D5:
                    if (caps) 
                        character ='%';
                    break;
                case Keys.D6:
                    if (caps) 
                        character ='^';
                    break;
                case Keys.D7:
                    if (caps) 
                        character ='&';
                    break;
                case Keys.D8:
                    if (caps) 
                        character ='*';
                    break;
                case Keys.D9:
                    if (caps) 
                        character ='(';
                    break;
                case Keys.D0:
                    if (caps) 
                        character =')';
                    break;
                case Keys.Space:
                    character = ' ';
                    break;
                case Keys.OemQuestion:
                    if (caps) 
                        character ='?';
                    else
                        character = '/';
                    break;
                case Keys.OemPeriod:
                    if (caps) 
                        character ='>';
                    else
                        character = '.';
                    break;
                case Keys.OemComma:
                    if (caps) 
                        character ='<';
                    else
                        character = ',';
                    break;
                case Keys.OemSemicolon:
                    if (caps) 
                        character =':';
                    else
                        character = ';';
                    break;
                case Keys.OemPlus:
                    if (caps) 
                        character ='+';
                    else
                        character = '=';
                    break;
                case Keys.OemMinus:
                    if (caps) 
                        character ='_';
                    else
                        character = '-';
                    break;
                case Keys.OemQuotes:
                    if (caps) 
                        character ='"';
                    else
                        character = '\'';
                    break;
            }
            if (character == (char) 0)
            {
                // For letters and digits the Keys value equals the character code, so Keys.A gives
                // 'A'.
                char keyChar = (char) key;
                if (keyChar >= 'A' && keyChar <= 'Z')
                {
                    if (caps) 
                        return keyChar;
                    // Adding 32 gives the lowercase letter, for example 'A' (65) to 'a' (97).
                    return (char) (keyChar + 32);
                }

                // Digit keys without caps reach this point because their case above leaves
                // character at 0.
                if (keyChar >= '0' && keyChar <= '9')
                {
                    return keyChar;
                }
            }
            return character;
        }

    }

    public class LineInputEventArgs : EventArgs
    {
        private string lineText;

        public string LineText
        {
            get { return lineText; }
        }

        public LineInputEventArgs(string lineText)
        {
            this.lineText = lineText;
        }
    }

    /// <summary>
    /// Gives a newest-first enumeration over an IList without copying it.
    /// </summary>
    public class ReverseEnum : IEnumerable
    {
        private IList list;

        public ReverseEnum(IList list)
        {
            this.list = list;
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            // Each enumeration reads the list's current Count, so it reflects items added since
            // the wrapper was built.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                yield return list[i];
            }
        }

        #endregion
    }
}
