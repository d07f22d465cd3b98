/*
 * Two user product enums. ProductType gives several names to each number from 0 to 4, so Trader
 * and Enterprise are equal, for example. UserProductType separates none, trader and portal.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  public enum ProductType
  {
    Enterprise = 0,

    QuabeVia = 0,

    Trader = 0,

    Professional = 1,

    C9DeskPlus = 1,

    DeskPlus = 1,

    Intercom = 2,

    C9Desk = 2,

    Desk = 2,

    Ambient = 3,

    C9Ambient = 3,

    InstantVoice = 4
  }

  public enum UserProductType
  {
    None,

    Trader,

    Portal
  }
}
