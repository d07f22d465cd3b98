/*
 * Defines a readable, writable postal address made of two street lines, zip, city, state and
 * country.
 */
namespace C9Automation.BackEnd
{
  public interface IAddress
  {
    string Street1 { get; set; }

    string Street2 { get; set; }

    string Zip { get; set; }

    string City { get; set; }

    string State { get; set; }

    string Country { get; set; }
  }
}
