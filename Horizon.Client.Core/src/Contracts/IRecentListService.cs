namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Contains operations on recent list service.
   /// </summary>
   public interface IRecentListService
   {
      /// <summary>
      /// Sets up the recent list item for Horizon Client.
      /// </summary>
      void SetUp();
   }
}
