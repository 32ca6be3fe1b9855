/*
 * Declares the shared contracts and keys used by the skinned screens. IControl is the lifecycle a
 * screen element follows, as Header shows: Initialize loads the skin, Draw paints off-screen and
 * reports whether it did, and Update shows the result. IScrollComponent is the equivalent contract
 * for items inside a scrolling list. The enums name forms, skin parameter sets and skin pictures,
 * and are used as lookup keys.
 */
using System;
using Helpers;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Controls
{
    public delegate void UpdateDelegate();
    internal delegate void fpsDelegate(double fps);
    /// <summary>
    /// Takes only the sender, the same signature as LanguageForm.ChangeSelect, which is assigned to
    /// a list's onChange.
    /// </summary>
    public delegate void ActionDelegate(object sender);

    public interface IControl : IDisposable
    {
        Boolean Visible { get; set; }
        Rectangle Location { get; }
        void RedrawAll();
        /// <summary>
        /// Returns true only when the element repainted its off-screen image. Update then shows
        /// that image.
        /// </summary>
        Boolean Draw();
        void Update();
        void Show();
        void Hide();
        Image GetImage();
        void Initialize();
    }

    /// <summary>
    /// Every input and drawing call also receives the list's y_dislocation along with the
    /// coordinates.
    /// </summary>
    internal interface IScrollComponent
    {
        Rectangle location { get; set; }
        void MouseDown(int x, int y, int y_dislocation);
        void MouseMove(int x, int y, int y_dislocation);
        void MouseUp(int x, int y, int y_dislocation);
        void Draw(PaintEventArgs e, int y_dislocation);
        void RedrawAll(PaintEventArgs e, int y_dislocation);
        /// <summary>
        /// Returns a Boolean that the caller can act on.
        /// </summary>
        Boolean Calculate();
        void Initialize();
    }

    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public enum FormType
    {
        MainForm,
        ThemesForm,
        ProgramsForm,
        ContentPreviewForm,
        TimeForm,
        AboutForm,
        RegistrationForm,
        ProgrammSettingsForm,
        LanguageForm,
        SkinForm,
        RestoreForm,
        WaitForm,
        SendSMSForm,
        UpdateForm,
        NagScreenForm
    }

    /// <summary>
    /// Keys into SkinManager.Parametrs. For example, Header reads its font, brush and position from
    /// HeaderName and HeaderClock, and its shadow brush from Shadow.
    /// </summary>
    public enum ControlsType
    {
        None,
        ContentList,
        RollShadow,
        TextShadow,
        HeaderShadow,
        BackgroundShadow,
        ScrollBorderColor,
        ScrollColor,
        ScrollBackColor,
        MinuteLabel,
        HourLabel,
        TimeLabelColor,
        PictRollBack,
        BtnMoreSnooze,
        BtnSnooze,
        Number,
        Header,
        HeaderClock,
        HeaderName,
        HeaderClockDown,
        HeaderNameDown,
        Shadow,
        Clock,
        BtnClose,
        BtnPurchase,
        BtnPurchaseYear,
        BtnPurchasePro,
        BtnBack,
        BtnSettings,
        BtnCloseDown,
        BtnBackDown,
        BtnSettingsDown,
        BtnDig1,
        BtnDig2,
        BtnDig3,
        BtnDig4,
        BtnDig5,
        BtnDig6,
        BtnDig7,
        BtnDig8,
        BtnDig9,
        BtnDig0,
        BtnDig_plus,
        BtnDig_c,
        HourRoll,
        MinuteRoll,
        Names,
        Values,
        MemoValues,
        LangFormMenu,
        FormMenu,
        AlarmsFormMenu,
        RestoreFormMenu,
        MainFormMenu,
        WatingCursor,
        Slider,
        ArrowPole
    }

    /// <summary>
    /// Keys for SkinManager.GetPicture. Header takes its background slice from Background and its
    /// strip image from Head.
    /// </summary>
    public enum PictureType
    {
        ProgtamsIcon,
        MinuteLabel,
        HourLabel,
        RollBack,
        Arrow,
        Background,
        ShadowBackground,
        Head,
        DigBtn,
        DigBtnPushed,
        DigitsLeft,
        DigitsRight,
        DigitsNumber,
        DigitsNumberUnderGlass,
        CloseBtn,
        SettingsBtn,
        SettingsBtnPushed,
        CloseBtnPushed,
        BackBtn,
        BackBtnPushed,
        ListButtonLeft,
        ListButtonRight,
        ListButtonCenter,
        CheckBoxOn,
        CheckBoxOff,
        ListBtn,
        ListBtnDown,
        ListSelectOn,
        Slider,
        Icon,
        IconMini,
        Dir,
        ActiveAlarm,
        PassiveAlarm,
        BtnPurchase,
        BtnPurchasePuched,
        BtnSnooze,
        BtnSnoozePuched,
        BtnMoreSnooze,
        BtnMoreSnoozePuched,
        None
    }
}
