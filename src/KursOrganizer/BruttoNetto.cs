/*
 * Turns a gross amount and a VAT percentage into the net amount, rounded to the program's decimal
 * places.
 */
using System;
using K3.classes;

namespace KursOrganizer.classes
{
    public static class BruttoNetto
    {
        public static decimal getCalculatedNettoValue(decimal brutto, decimal umsatzsteuer, ProgrammEinstellungen einstellungen)
        {
            // Example: 0.03 at 20 % is 0.025, which rounds away from zero to 0.03. Adding 0.00m
            // keeps at least two decimals in the scale, so 100 prints as 100.00.
            return Math.Round(brutto / (1 + umsatzsteuer / 100), einstellungen.Nachkommastellen, MidpointRounding.AwayFromZero) + 0.00m;
        }
    }
}
