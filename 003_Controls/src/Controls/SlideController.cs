/*
 * Keeps a static history of app screens and switches between them with SlideEffect. typeStack
 * holds the form type of every screen, with the one shown on top. directionStack holds the
 * direction used to reach each screen after the first, so it stays one entry shorter. StartCanvas
 * must run first, since it sets the current canvas and the backPict every later slide uses. Going
 * back recreates the earlier screen through FormFactory and slides the opposite way.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Controls
{
    public class SlideController
    {
        private static Stack<FormType> typeStack = new Stack<FormType>();
        private static Stack<Direction> directionStack = new Stack<Direction>();

        private static PictureBox backPict;
        private static DrivingCanvas currentCanvas;

        //find direction back than current direction.
        private static Direction GetOpositDirection(Direction direct)
        {
            Direction dir = direct;
            switch (dir)
            {
                case Direction.Up:
                    return Direction.Down;
                case Direction.Down:
                    return Direction.Up;
                case Direction.Left:
                    return Direction.Right;
                case Direction.Right:
                    return Direction.Left;
                // Any other value slides back to the right.
                default:
                    return Direction.Right;
            }

        }

        public static void SlideToRegForm()
        {
            SlideController.SlideTo(FormType.NagScreenForm, Direction.Down);
        }
 
        /// <summary>
        /// Pushes a type but no direction, because the first screen is not reached by a slide.
        /// </summary>
        public static void StartCanvas(FormType type, PictureBox _box)
        {
            currentCanvas = FormFactory.CreateForm(type);
            typeStack.Push(type);
            backPict = _box;
            currentCanvas.Initialize();
            currentCanvas.LoadSettings();
            currentCanvas.Show();
            currentCanvas.Start();
        }
        
        static UpdateDelegate _update = null;
        #region PublicMethods

        /// <summary>
        /// Only records history and shows nothing, so a later SlideBack returns to this type even
        /// if it was never displayed.
        /// </summary>
        public static void AddCanvas(FormType type, Direction direct)
        {
            typeStack.Push(type);
            directionStack.Push(direct);
        }
       
        public static void SlideTo(FormType type, Direction direct)
        {
            SlideTo(type, direct, "");
        }

        /// <summary>
        /// The new canvas is built before the slide so SlideEffect gets both old and new. It
        /// becomes current only afterwards, and the history is pushed last.
        /// </summary>
        public static void SlideTo(FormType type, Direction direct, string param)
        {
            DrivingCanvas tmpCanvas = FormFactory.CreateForm(type, param);
            SlideEffect.Slide(currentCanvas, tmpCanvas, backPict, direct);
            currentCanvas = tmpCanvas;
            typeStack.Push(type);
            directionStack.Push(direct);
        }

        public static void SlideBack()
        {
            // Needs at least two types and one direction on the stacks, otherwise Peek or Pop
            // throws. The earlier screen is a fresh instance from the factory, not the one shown
            // before.
            typeStack.Pop();
            DrivingCanvas tmpCanvas = FormFactory.CreateForm(typeStack.Peek());
            SlideEffect.Slide(currentCanvas, tmpCanvas, backPict, GetOpositDirection(directionStack.Pop()));
            currentCanvas = tmpCanvas;
        }

        public static void SlideBackToStart()
        {
            bool isMainScreen = false;
            // Example with ThemsStartPage false, types [ProgramsForm, A, B] and directions [toA,
            // toB]. Popping B leaves A on top, so toB is dropped. Popping A leaves ProgramsForm,
            // so the loop ends and the slide uses the opposite of toA. If the start form is not on
            // the stack, the stack empties and Peek throws.
            while (!isMainScreen)
            {
                typeStack.Pop();
                if (Helpers.SettingManager.ThemsStartPage && typeStack.Peek() == FormType.ThemesForm) isMainScreen = true;
                if (!Helpers.SettingManager.ThemsStartPage && typeStack.Peek() == FormType.ProgramsForm) isMainScreen = true;
                if (!isMainScreen) directionStack.Pop();
            }
            DrivingCanvas tmpCanvas = FormFactory.CreateForm(typeStack.Peek());
            SlideEffect.Slide(currentCanvas, tmpCanvas, backPict, GetOpositDirection(directionStack.Pop()));
            currentCanvas = tmpCanvas;
        }

        public static void StopAnimation()
        {
            // The null check allows a call before StartCanvas has created a canvas.
            if (currentCanvas != null) currentCanvas.Stop();
        }

        public static void Minimize()
        {
            _update = new UpdateDelegate(Helpers.SystemManager.Minimize);
            // Control.Invoke runs the minimize on the thread that owns the canvas's parent
            // control, so this can be called from a worker thread.
            currentCanvas.Canvas.Parent.Invoke(_update);
        }
#endregion
    }
}
