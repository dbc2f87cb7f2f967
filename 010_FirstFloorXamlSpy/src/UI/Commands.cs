/*
 * Builds one shared set of toolbar commands in the static constructor and exposes them through
 * static properties that only that constructor assigns. Each command acts on state held in
 * VisualCues (grid, ruler, selection, message, zoom-and-pan, connection) and, for the three
 * toggles, rewrites its own DisplayName so the label names the next action rather than the current
 * state. UpdateToggleSelectionCommand and UpdateToggleRulerCommand recompute those two labels from
 * VisualCues, so code that changes that state outside these commands can call them to keep the
 * labels in step. The lambdas read the static properties when a command executes, not while the
 * constructor is still running.
 */
using Windows.UI;
using FirstFloor.XamlSpy.UI;

namespace FirstFloor.XamlSpy.UI
{
    internal static class Commands
    {
        /// <summary>
        /// Runs once, before the first access to any member of Commands. The starting labels here
        /// are fixed strings and are not read from VisualCues, so they are only correct if that
        /// state starts as the labels assume.
        /// </summary>
        static Commands()
        {
            ToggleGridVisibility = new RelayCommand(o =>
                                                        {
                                                            // Chained assignment: the negated flag is written to
                                                            // VisualCues.Grid.IsEnabled and the same new value
                                                            // lands in isEnabled. For example, false becomes
                                                            // true and the label changes to "hide grid".
                                                            var isEnabled = VisualCues.Grid.IsEnabled = !VisualCues.Grid.IsEnabled;

                                                            ToggleGridVisibility.DisplayName = isEnabled ? "hide grid" : "show grid";
                                                        })
                                       {
                                           // The grid has no Update method, so this label is
                                           // changed only by the lambda above; it assumes the grid
                                           // starts disabled.
                                           DisplayName = "show grid",
                                           IconSize = 14,
                                           IconPathData =
                                               "F1 M2,0 L2,10 L3,10 L3,0 Z M7,0 L7,10 L8,10 L8,0 Z M0,2 L10,2 L10,3 L0,3 Z M0,7 L10,7 L10,8 L0,8 Z"
                                       };

            ToggleRulerVisibility = new RelayCommand(o =>
                                                         {
                                                             // Same chained toggle as the grid: the new ruler
                                                             // flag is both stored and kept locally.
                                                             var isEnabled = VisualCues.Ruler.IsEnabled =
                                                                             !VisualCues.Ruler.IsEnabled;

                                                   // Only switching the ruler on hides the message and
                                                   // stops zoom-and-pan; switching it off leaves both
                                                   // untouched.
                                                   if (isEnabled)
                                                   {
                                                       VisualCues.Message.Hide();
                                                       VisualCues.Selection.StopZoomAndPan();
                                                   }


                                                   // The label is set through the shared method so the
                                                   // ruler label rule lives in one place and also
                                                   // serves callers outside this command.
                                                   UpdateToggleRulerCommand();
                                               })
            {
                DisplayName = "show ruler",
                IconSize = 14,
                IconPathData =
                    "F1 M 12,12L 18,12L 18,18L 12,18L 12,12 Z M 25,12L 27.0001,11.9999L 27.0001,14.9998L 28.0001,14.9998L 28.0001,11.9999L 30,12L 30.0001,15.9999L 31.0001,15.9999L 31,12L 33,12L 33,14.9999L 34,14.9999L 34,12L 36,12L 36,17.9999L 19,18L 19,12L 21,12L 21,15L 22,15L 22,12L 24,12L 24,15.9999L 25,15.9999L 25,12 Z M 12.0001,30L 12,28L 14.9999,27.9999L 14.9999,26.9999L 12,27L 12,25L 16,25L 16,24L 12,24L 12.0001,22L 15,22L 15,21L 12.0001,21L 12.0001,19L 18,19L 18.0001,36L 12.0001,36.0001L 12.0001,34L 15.0001,34L 15.0001,33L 12.0001,33L 12.0001,31L 16,31L 16,30L 12.0001,30 Z"
            };

            ToggleSelectionVisibility = new RelayCommand(o =>
                                                             {
                                                                 // Selection visibility is stored as a colour rather
                                                                 // than a flag, and Transparent means hidden.
                                                                 // isEnabled is true when the selection is currently
                                                                 // hidden and is about to be shown.
                                                                 var isEnabled = VisualCues.Selection.SelectionColor == Colors.Transparent;

                                                                 // Hidden becomes DefaultSelectionColor and any other
                                                                 // colour becomes Transparent. A custom colour that
                                                                 // is hidden and then shown again returns as
                                                                 // DefaultSelectionColor, not as the custom colour.
                                                                 VisualCues.Selection.SelectionColor =
                                                                     isEnabled
                                                                         ? SelectionVisual.DefaultSelectionColor
                                                                         : Colors.Transparent;

                                                       // Reads back the colour written above: after
                                                       // showing, the colour is not Transparent, so the
                                                       // label becomes "hide selection".
                                                       UpdateToggleSelectionCommand();
                                                   })
                                          {
                                              // This starting label assumes the selection starts
                                              // visible, that is, with a colour that is not
                                              // Transparent.
                                              DisplayName = "hide selection",
                                              IconSize = 14,
                                              IconPathData =
                                                  "F1 M 12,12L 17,12L 17,15L 12,15L 12,12 Z M 19,12L 24,12L 24,15L 19,15L 19,12 Z M 26,12L 31,12L 31,15L 26,15L 26,12 Z M 33,12L 36,12L 36,17L 33,17L 33,12 Z M 33,19L 36,19L 36,24L 33,24L 33,19 Z M 33,26L 36,26L 36,31L 33,31L 33,26 Z M 17,33L 22,33L 22,36L 17,36L 17,33 Z M 24,33L 29,33L 29,36L 24,36L 24,33 Z M 31,33L 36,33L 36,36L 31,36L 31,33 Z M 12,17L 15,17L 15,22L 12,22L 12,17 Z M 12,24L 15,24L 15,29L 12,29L 12,24 Z M 12,31L 15,31L 15,36L 12,36L 12,31 Z"
                                          };

            // Like Reconnect and ZoomAndPan, this hides the message bar before starting its own
            // action.
            SelectElement = new RelayCommand(o =>
                                                    {
                                                        VisualCues.Message.Hide();
                                                        VisualCues.Selection.BeginSelectElement();
                                                    })
                                               {
                                                   // No IconSize is set here, so whatever default
                                                   // RelayCommand has applies to this icon.
                                                   DisplayName = "select visual",
                                                   IconPathData =
                                                       "F1 M 14.0494,25L 12,25L 12,23L 14.0494,23C 14.5184,18.2756 18.2756,14.5184 23,14.0494L 23,12L 25,12L 25,14.0494C 29.7244,14.5184 33.4816,18.2756 33.9506,23L 36,23L 36,25L 33.9506,25C 33.4816,29.7244 29.7244,33.4816 25,33.9506L 25,36L 23,36L 23,33.9506C 18.2756,33.4816 14.5184,29.7244 14.0494,25 Z M 16.0619,23L 18,23L 18,25L 16.0619,25C 16.5131,28.6187 19.3813,31.4869 23,31.9381L 23,30L 25,30L 25,31.9381C 28.6187,31.4869 31.4868,28.6187 31.9381,25L 30,25L 30,23L 31.9381,23C 31.4868,19.3813 28.6187,16.5132 25,16.0619L 25,18L 23,18L 23,16.0619C 19.3813,16.5132 16.5131,19.3813 16.0619,23 Z"
                                               };

                        Reconnect = new RelayCommand(o =>
                                                         {
                                                             VisualCues.Message.Hide();
                                                             XamlSpyConnection.Current.Reconnect();
                                                         })

                                        {
                                            DisplayName = "reconnect",
                                            IconSize = 14,
                                            IconPathData =
                                                "F1 M 21.7009,23.5869L 16.9189,18.805C 16.3981,18.2842 16.3981,17.4397 16.9189,16.9189C 17.4397,16.3981 18.2841,16.3981 18.805,16.9189L 23.5869,21.7009C 27.2435,18.9595 32.4538,19.2515 35.7794,22.5771L 22.5771,35.7794C 19.2515,32.4539 18.9594,27.2435 21.7009,23.5869 Z M 41.4375,28.2352C 44.7631,31.5608 45.0551,36.7711 42.3137,40.4277L 47.0956,45.2096C 47.6165,45.7304 47.6165,46.5749 47.0956,47.0957C 46.5748,47.6165 45.7304,47.6165 45.2096,47.0957L 40.4276,42.3137C 36.771,45.0551 31.5607,44.7631 28.2352,41.4375L 31.0643,38.6085L 28.7067,36.2509C 27.9255,35.4697 27.9255,34.2031 28.7067,33.4218C 29.4879,32.6406 30.7545,32.6406 31.5358,33.4218L 33.8933,35.7794L 35.7794,33.8933L 33.4218,31.5358C 32.6406,30.7546 32.6406,29.4879 33.4218,28.7067C 34.203,27.9255 35.4697,27.9255 36.2509,28.7067L 38.6084,31.0643L 41.4375,28.2352 Z"
                                        };


                                // This has no label update, so "zoom & pan" stays the same
                                // whatever the zoom state is.
                                ZoomAndPan = new RelayCommand(o =>{
                                    VisualCues.Message.Hide();
                                    VisualCues.Selection.StartStopZoomAndPan();
                                })
                                {
                                    DisplayName = "zoom & pan",
                                    IconSize = 14,
                                    IconPathData = "F1 M 14.8058,31.1139L 20.0659,25.9957C 19.3868,24.8199 19.2481,23.4554 19.2481,22C 19.2481,17.5817 22.5799,14 26.9981,14C 31.4164,14 34.9981,17.5817 34.9981,22C 34.9981,26.4183 31.4164,29.75 26.9981,29.75C 25.6175,29.75 24.3185,29.6502 23.185,29.0345L 17.8842,34.1924C 17.1032,34.9734 15.5868,34.9734 14.8058,34.1924C 14.0247,33.4113 14.0247,31.895 14.8058,31.1139 Z M 26.9981,17C 24.2367,17 21.9981,19.2386 21.9981,22C 21.9981,24.7614 24.2367,27 26.9981,27C 29.7596,27 31.9981,24.7614 31.9981,22C 31.9981,19.2386 29.7596,17 26.9981,17 Z M 26,19L 28,19L 28,21L 30,21L 30,23L 28,23L 28,25L 26,25L 26,23L 24,23L 24,21L 26,21L 26,19 Z"
                                };
            }

        /// <summary>
        /// The setters are private and are assigned only in the static constructor, so these
        /// instances never change once it has run.
        /// </summary>
        public static RelayCommand ToggleGridVisibility { get; private set; }
        public static RelayCommand ToggleRulerVisibility { get; private set; }
        public static RelayCommand ToggleSelectionVisibility { get; private set; }
        public static RelayCommand SelectElement { get; private set; }
        public static RelayCommand Reconnect { get; private set; }
        public static RelayCommand ZoomAndPan { get; private set; }

        /// <summary>
        /// isEnabled is true when the colour is Transparent, which means the selection is hidden,
        /// so the label offers "show selection". For example, DefaultSelectionColor gives false, so
        /// the label is "hide selection".
        /// </summary>
        public static void UpdateToggleSelectionCommand()
        {
            var isEnabled = VisualCues.Selection.SelectionColor == Colors.Transparent;
            ToggleSelectionVisibility.DisplayName = isEnabled ? "show selection" : "hide selection";
        }

        public static void UpdateToggleRulerCommand()
        {
            // The ruler uses a real flag, so the label mirrors it directly: true gives "hide
            // ruler".
            var isEnabled = VisualCues.Ruler.IsEnabled;
            ToggleRulerVisibility.DisplayName = isEnabled ? "hide ruler" : "show ruler";
        }
    }
}
