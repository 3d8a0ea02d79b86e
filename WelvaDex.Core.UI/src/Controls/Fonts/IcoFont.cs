namespace WelvaDex.Core.UI.Controls.Fonts
{
    /// <summary>
    /// Glyphs of the "icofont" font (IcoFont 1.0.0 Beta numbering); each value is the glyph's Unicode code point.
    /// </summary>
    public enum IcoFont
    {
        none = 0,
        ArrowLeft = 0xeb1a,
        BrandFacebook = 0xe9d4,
        BrandGoogle = 0xe9e3,
        Camera = 0xefa3,
        Chat = 0xefaa,
        Check = 0xefad,
        CheckCircled = 0xefac,
        Clip = 0xea72,
        Clock = 0xefb0, // no icofont-clock: icofont-clock-time
        Close = 0xefb8,
        CloseCircled = 0xefb1,
        CloseCircular = 0xefb1, // no icofont-close-circular: icofont-close-circled
        Crown = 0xefcb,
        Download = 0xefde,
        Email = 0xefe4,
        EmailCircle = 0xefe4, // no icofont-email-circle: icofont-email
        EmoConfused = 0xebb2,
        EmoHeartEyes = 0xebb6,
        EmoRage = 0xebba,
        EmoSimpleSmile = 0xebbd,
        ExclamationCircle = 0xefea,
        Eye = 0xeff4,
        File = 0xeff8,
        HomeCircle = 0xf01f, // no icofont-home-circle: icofont-home
        Image = 0xf024,
        InfoCircle = 0xf027,
        Lock = 0xf052,
        Mic = 0xf06c,
        MinusCircle = 0xf072,
        NavigationMenu = 0xf080,
        PaperPlane = 0xf092,
        PencilAlt = 0xecda, // no icofont-pencil-alt: icofont-pencil-alt-1
        Plus = 0xf0a5,
        PlusCircle = 0xf0a3,
        QuoteLeft = 0xf0b1,
        QuoteRight = 0xf0b2,
        Refresh = 0xf0b6,
        Search = 0xedef,
        Trash = 0xeecb,
        UiCheck = 0xed27,
        UiClock = 0xed2a,
        UiDelete = 0xed2f,
        UiEmail = 0xed32,
        UiNotification = 0xf08a, // no icofont-ui-notification: icofont-notification
        Unlink = 0xeece,
        User = 0xeddc,
        UserCircle = 0xedd4, // no icofont-user-circle: icofont-user-alt-3
        Users = 0xede4,
        WalkieTalkie = 0xf0b3, // no icofont-walkie-talkie: icofont-radio
        Warning = 0xf10e,
        Wifi = 0xf113,
        Worker = 0xebfb,
        check = Check,
        clock_time = 0xefb0,
        exchange = 0xefe9,
        @lock = Lock,
        simple_right = 0xeb79,
        spinner_alt_2 = 0xf0db,
        users = Users
    }
}
