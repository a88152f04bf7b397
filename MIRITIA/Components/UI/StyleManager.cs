/*
 * Holds application-wide style settings as static fields that other code reads and assigns;
 * nothing here changes them after their initial values.
 */
namespace MIRITIA.Components.UI
{
   /// <summary>
   /// All settings are static and shared across the process; an instance carries no state of its
   /// own.
   /// </summary>
   public class StyleManager
   {
      public StyleManager()
      {
      }

      /// <summary>
      /// Starts as asSurvey; every integer setting below starts at 0 except CursorColor, which
      /// starts at -1.
      /// </summary>
      public static ApplicationStyle Application_Style = ApplicationStyle.asSurvey;
      public static int Application_Theme = 0;
      public static int DialogTitle_Style = 0;
      public static int Dialog_Style = 0;
      public static int DialogProgress_Style = 0;
      public static int DialogMenu_Style = 0;
      public static int DialogPickDate_Style = 0;
      public static int Dialog_ButtonSelectionStyle = 0;
      public static int Toast_Style = 0;
      public static int Toast_BackgroundStyle = 0;
      public static int TextChecked_Style = 0;
      public static int TextUnChecked_Style = 0;
      public static int NormalFont = 0;
      public static int NormalFontSmall = 0;
      public static int NormalFontXSmall = 0;
      public static int NormalFontDisabled = 0;
      public static int BoldFont = 0;
      public static int BoldFont_White = 0;
      public static int BoldFont_Blue = 0;
      public static int BoldFontSmall = 0;
      public static int BoldFontSmallDisabled = 0;
      public static int BoldFontLarge = 0;
      public static int BoldFontLargeDisabled = 0;
      public static int ProgressBarStyle = 0;
      public static int ButtonStyle = 0;
      public static int BottomBarButtonStyle = 0;
      public static int SelectionColor = 0;
      public static int DimNormalFont = 0;
      public static int CursorColor = -1;
   }
}
