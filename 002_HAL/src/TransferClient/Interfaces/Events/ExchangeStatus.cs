/*
 * Outcomes of an exchange; NOT_FOUND is 0 and so the default value.
 */
using HAL.TransferClient.Interfaces;

namespace HAL.TransferClient.Interfaces.Events
{
  public enum ExchangeStatus
  {
    NOT_FOUND,
    SUCCESS,
    ERROR
  }

}
