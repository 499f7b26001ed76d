/*
 * Declares a single Proceed call that reports its outcome as a bool.
 */
namespace Horizon.Client.Contracts
{
   public interface ISecondaryConnection
   {
      bool Proceed();
   }
}
