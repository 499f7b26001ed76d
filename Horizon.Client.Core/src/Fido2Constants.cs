namespace Horizon.Client
{
   /// <summary>
   /// Constants used across Fido2 operations.
   /// </summary>
   public static class Fido2Constants
   {
      /// <summary>
      /// Minimum PIN length for Fido2 authenticators.
      /// </summary>
      public const int MIN_PIN_LENGTH = 4;

      /// <summary>
      /// Maximum PIN length for Fido2 authenticators.
      /// </summary>
      public const int MAX_PIN_LENGTH = 63;
   }
}
