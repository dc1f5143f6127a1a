// Stand-in for Mono.Android's Android.Resource: the ids of the platform's own resources the app names
// (values as on Android).
namespace Android
{
   /// <summary>
   /// Plain integer constants with no behavior; each nested class holds only the ids the app names.
   /// </summary>
   public sealed class Resource
   {
      public sealed class Attribute
      {
         public const int WindowBackground = 0x01010054;
         public const int ProgressBarStyle = 0x01010077;
         public const int ProgressBarStyleSmall = 0x01010079;
         public const int StateFocused = 0x0101009c;
         public const int StateEnabled = 0x0101009e;
         public const int StateSelected = 0x010100a1;
         public const int StatePressed = 0x010100a7;
         public const int ProgressBarStyleLargeInverse = 0x01010289;
      }

      public sealed class Drawable
      {
         public const int SymActionEmail = 0x0108008a;
      }

      public sealed class Id
      {
         public const int Content = 0x01020002;
         public const int Text1 = 0x01020014;
      }

      public sealed class Layout
      {
         public const int SimpleListItem1 = 0x01090003;
         public const int SimpleListItemSingleChoice = 0x01090010;
         public const int SelectDialogSingleChoice = 0x01090012;
      }
   }
}
