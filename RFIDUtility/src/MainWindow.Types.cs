/*
 * Declares the nested types that the window's partial-class code shares. UIControl pairs one
 * control group with an on/off flag. Three enumerations name command states, control groups and
 * input validation states. Only declarations live here; what each value triggers is decided where
 * the values are used.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using log4net;
using log4net.Config;
using log4net.Core;
using RFID.Utility.Properties;

namespace RFID.Utility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region Property
        /// <summary>
        /// Holds one GroupStatus with a Boolean. Both properties keep public setters, so the pair
        /// can be changed after construction.
        /// </summary>
        private class UIControl
        {
            public GroupStatus Group { get; set; }
            public Boolean Status { get; set; }

            public UIControl(GroupStatus g, Boolean s)
            {
                Group = g;
                Status = s;
            }
        }

        /// <summary>
        /// Public, unlike the other nested types here, so code outside the window can name these
        /// values. No member has an explicit number, so inserting or reordering members shifts the
        /// integer values of every later member.
        /// </summary>
        public enum CommandStates
        {
            REGULATION,
            DEFAULT,
            EPC, TID,
            SELECT, INFO,
            PASSWORD, READ, WRITE,
            LOCK, KILL, CUSTOM, CUSTOM_EM,
            GPIO_CONFIG, GPIO_CONFIG_10C, GPIO_CONFIG_10UC, GPIO_CONFIG_11C, GPIO_CONFIG_11UC, GPIO_CONFIG_14C, GPIO_CONFIG_14UC,
            GPIO_PINS, GPIO_GET_PINS, GPIO_PIN_10C, GPIO_PIN_10UC, GPIO_PIN_11C, GPIO_PIN_11UC, GPIO_PIN_14C, GPIO_PIN_14UC,
            B02_T, B02_P, B02_UR_SLOTQ, B02_UR, B02_U_SLOTQ, B02_U, B02_QR, B02_Q,
            B02ITEM02_R, B02ITEM02_W, B02ITEM02_P, B02ITEM02_T, B02ITEM02_L, B02ITEM02_UR_SLOTQ, B02ITEM02_UR, B02ITEM02_U_SLOTQ, B02ITEM02_U, B02ITEM02_QR, B02ITEM02_Q, B02ITEM02_CUSTOMIZE,
            B03_SELECT, B03_WRITE, B03_READ, B03_GET, B03_TAGRUN,
            B04_GPIO_PINS, B04_ANTENNA01, B04_ANTENNA02, B04_ANTENNA03, B04_ANTENNA04, B04_ANTENNA05, B04_ANTENNA06, B04_ANTENNA07, B04_ANTENNA08
        }

        /// <summary>
        /// ALL comes first and so is 0, the default of any GroupStatus field that is never
        /// assigned.
        /// </summary>
        private enum GroupStatus
        {
            ALL,
            BORDER_PAGES, BORDER_CULTURE, BORDER_LIGHT, BORDER_SET,
            GB01PRESET_SELECT, GB01GPIO, GB01MSG, GB01CUSTOM,
            GB02PRESET_SELECT, GB02PRESET_ACCESS, GB02READCTRL, GB02BTN_U, GB02SlotQ, GB02BTN_Q, GB02BTN_CLR, GB02BTN_SAVE,
            GB02PRESET_CONTINUE_U, GB02PRESET_CONTINUE_Q, GB02TABCONTROLITEM, GB02TABBTN,
            GB03,
            GB04, GB04ReadCtrl, GB04SlotQ, GB04AntennaCtrl
        }

        /// <summary>
        /// DEFAULF is the zero value, so a field of this type that was never assigned reads as
        /// DEFAULF.
        /// </summary>
        private enum ValidationStates
        {
            DEFAULF,
            OK,
            ERROR,
            WARNING,
            FOCUS
        }
        #endregion Property
    }
}
