using System.Linq;

namespace Common.Utils
{
    public static class Validation
    {
        /// <summary>
        /// An Australian Medicare card number: 10 digits (11 with the individual reference number), the first 2 to 6,
        /// the ninth the check digit: the first eight weighted 1,3,7,9,1,3,7,9, summed, modulo 10.
        /// The key is the caller's; the check digit does not use it.
        /// </summary>
        public static bool IsValidMedicareNumber(string number, string key)
        {
            string digits = number?.Replace(" ", "");

            if (digits == null || (digits.Length != 10 && digits.Length != 11) || !digits.All(char.IsDigit) || digits[0] < '2' || digits[0] > '6') { return false; }

            int[] weights = { 1, 3, 7, 9, 1, 3, 7, 9 };

            return weights.Select((w, i) => w * (digits[i] - '0')).Sum() % 10 == digits[8] - '0';
        }
    }
}
