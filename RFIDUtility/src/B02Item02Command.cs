using System;
using System.Linq;
using RFID.Service;

namespace RFID.Utility
{
    /// <summary>
    /// One command of the page 2 command list ("Inventory4P"): its kind, the parameters the
    /// matching ReaderService builder takes, and the text the list shows. A new command is blank
    /// (kind None); the list keeps one blank command at its end to add new ones from.
    /// </summary>
    public class B02Item02Command
    {
        #region Kind

        /// <summary>
        /// The command kinds the list can hold, named as the reader commands (EditCommandT, P, R,
        /// W, L and UQR) plus a custom text command.
        /// </summary>
        public enum CommandKind
        {
            None,
            T, P, R, W, L,
            U, UR, Q, QR,
            Custom
        }

        #endregion

        #region Property

        /// <summary>
        /// Kind of the command; None for a blank entry.
        /// </summary>
        public CommandKind Kind { get; set; } = CommandKind.None;

        /// <summary>
        /// Memory bank (hex) for T, R, W, UR and QR.
        /// </summary>
        public string Bank { get; set; } = string.Empty;

        /// <summary>
        /// Address (hex) for R, W, UR and QR; bit address for T.
        /// </summary>
        public string Address { get; set; } = string.Empty;

        /// <summary>
        /// Length in words (hex) for R, W, UR and QR; bit length for T.
        /// </summary>
        public string Length { get; set; } = string.Empty;

        /// <summary>
        /// Data (hex) for T and W.
        /// </summary>
        public string Data { get; set; } = string.Empty;

        /// <summary>
        /// Access password (hex) for P.
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Lock mask (hex) for L.
        /// </summary>
        public string Mask { get; set; } = string.Empty;

        /// <summary>
        /// Lock action (hex) for L.
        /// </summary>
        public string Action { get; set; } = string.Empty;

        /// <summary>
        /// Slot Q (hex) for U and UR; empty when the command sets no slot Q.
        /// </summary>
        public string SlotQ { get; set; } = string.Empty;

        /// <summary>
        /// Command text for a custom command, sent as it is.
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// True for a blank entry.
        /// </summary>
        public bool IsEmpty => this.Kind == CommandKind.None;

        /// <summary>
        /// The command as the reader reads it (without the framing line feed and carriage
        /// return), shown by the list.
        /// </summary>
        public string DisplayText
        {
            get
            {
                switch (this.Kind)
                {
                    case CommandKind.T:
                        return string.Format("T{0},{1},{2},{3}", this.Bank, this.Address, this.Length, this.Data);
                    case CommandKind.P:
                        return "P" + this.Password;
                    case CommandKind.R:
                        return string.Format("R{0},{1},{2}", this.Bank, this.Address, this.Length);
                    case CommandKind.W:
                        return string.Format("W{0},{1},{2},{3}", this.Bank, this.Address, this.Length, this.Data);
                    case CommandKind.L:
                        return string.Format("L{0},{1}", this.Mask, this.Action);
                    case CommandKind.U:
                        return "U" + this.SlotQ;
                    case CommandKind.UR:
                        return string.Format("U{0},R{1},{2},{3}", this.SlotQ, this.Bank, this.Address, this.Length);
                    case CommandKind.Q:
                        return "Q";
                    case CommandKind.QR:
                        return string.Format("Q,R{0},{1},{2}", this.Bank, this.Address, this.Length);
                    case CommandKind.Custom:
                        return this.Text;
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Builds the command frame with the reader's builders. The builders throw
        /// (IndexOutOfRangeException or FormatException) on a parameter out of range.
        /// </summary>
        public byte[] GetCommand(ReaderService reader)
        {
            string q = this.SlotQ == string.Empty ? null : this.SlotQ;
            switch (this.Kind)
            {
                case CommandKind.T:
                    return reader.Command_T(this.Bank, this.Address, this.Length, this.Data);
                case CommandKind.P:
                    return reader.Command_P(this.Password);
                case CommandKind.R:
                    return reader.Command_R(this.Bank, this.Address, this.Length);
                case CommandKind.W:
                    return reader.Command_W(this.Bank, this.Address, this.Length, this.Data);
                case CommandKind.L:
                    return reader.Command_L(this.Mask, this.Action);
                case CommandKind.U:
                    return reader.Command_U(q);
                case CommandKind.UR:
                    return reader.Command_UR(q, this.Bank, this.Address, this.Length);
                case CommandKind.Q:
                    return reader.Command_Q();
                case CommandKind.QR:
                    return reader.Command_QR(this.Bank, this.Address, this.Length);
                case CommandKind.Custom:
                    return reader.Custom(this.Text);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a copy, so an edit can be dropped without touching the list's command.
        /// </summary>
        public B02Item02Command Clone()
        {
            return (B02Item02Command)this.MemberwiseClone();
        }

        /// <summary>
        /// One line of a command-list file: the kind, then the parameters the kind uses, joined
        /// by commas. A custom command keeps its text after the first comma as it is.
        /// </summary>
        public string ToLine()
        {
            switch (this.Kind)
            {
                case CommandKind.T:
                case CommandKind.W:
                    return string.Join(",", this.Kind, this.Bank, this.Address, this.Length, this.Data);
                case CommandKind.P:
                    return string.Join(",", this.Kind, this.Password);
                case CommandKind.R:
                case CommandKind.QR:
                    return string.Join(",", this.Kind, this.Bank, this.Address, this.Length);
                case CommandKind.L:
                    return string.Join(",", this.Kind, this.Mask, this.Action);
                case CommandKind.U:
                    return string.Join(",", this.Kind, this.SlotQ);
                case CommandKind.UR:
                    return string.Join(",", this.Kind, this.SlotQ, this.Bank, this.Address, this.Length);
                case CommandKind.Q:
                    return this.Kind.ToString();
                case CommandKind.Custom:
                    return string.Join(",", this.Kind, this.Text);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reads back one line written by ToLine. A line whose kind is unknown throws
        /// FormatException; a blank line gives a blank command.
        /// </summary>
        public static B02Item02Command FromLine(string line)
        {
            var command = new B02Item02Command();
            if (string.IsNullOrWhiteSpace(line)) return command;

            int comma = line.IndexOf(',');
            string kind = comma < 0 ? line.Trim() : line.Substring(0, comma).Trim();
            string rest = comma < 0 ? string.Empty : line.Substring(comma + 1);
            if (!Enum.TryParse(kind, out CommandKind k) || k == CommandKind.None || !Enum.IsDefined(typeof(CommandKind), k))
                throw new FormatException(string.Format("Unknown command kind: {0}", kind));

            command.Kind = k;
            if (k == CommandKind.Custom)
            {
                command.Text = rest;
                return command;
            }

            // Missing trailing fields read as empty.
            string[] f = rest.Split(',').Select(s => s.Trim()).ToArray();
            string F(int i) => i < f.Length ? f[i] : string.Empty;
            switch (k)
            {
                case CommandKind.T:
                case CommandKind.W:
                    command.Bank = F(0); command.Address = F(1); command.Length = F(2); command.Data = F(3);
                    break;
                case CommandKind.P:
                    command.Password = F(0);
                    break;
                case CommandKind.R:
                case CommandKind.QR:
                    command.Bank = F(0); command.Address = F(1); command.Length = F(2);
                    break;
                case CommandKind.L:
                    command.Mask = F(0); command.Action = F(1);
                    break;
                case CommandKind.U:
                    command.SlotQ = F(0);
                    break;
                case CommandKind.UR:
                    command.SlotQ = F(0); command.Bank = F(1); command.Address = F(2); command.Length = F(3);
                    break;
            }
            return command;
        }

        /// <summary>
        /// The list shows a command by its display text.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayText;
        }

        #endregion
    }
}
