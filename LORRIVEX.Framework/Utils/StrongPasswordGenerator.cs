namespace LORRIVEX.Utils
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Generates passwords from a cryptographic random source, with at least one character of each
    /// class asked for.
    /// </summary>
    public class StrongPasswordGenerator
    {
        private readonly string[] _classes;

        /// <summary>
        /// Initializes a new instance of the <see cref="StrongPasswordGenerator"/> class.
        /// </summary>
        /// <param name="characterClasses">The classes to draw from.</param>
        public StrongPasswordGenerator(CharacterClass characterClasses)
        {
            _classes = new[]
            {
                characterClasses.HasFlag(CharacterClass.LowerCase) ? "abcdefghijkmnopqrstuvwxyz" : null,
                characterClasses.HasFlag(CharacterClass.UpperCase) ? "ABCDEFGHJKLMNPQRSTUVWXYZ" : null,
                characterClasses.HasFlag(CharacterClass.Digits) ? "23456789" : null,
            }.Where(x => x != null).ToArray();
        }

        /// <summary>
        /// The classes of characters.
        /// </summary>
        [Flags]
        public enum CharacterClass
        {
            LowerCase = 1,
            UpperCase = 2,
            Digits = 4
        }

        /// <summary>
        /// Generates a password.
        /// </summary>
        /// <param name="length">The number of characters, at least the number of classes.</param>
        /// <returns>The password.</returns>
        public string Generate(int length)
        {
            if (_classes.Length == 0 || length < _classes.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            var all = string.Concat(_classes);
            var password = _classes.Select(x => x[Next(x.Length)]).Concat(Enumerable.Range(0, length - _classes.Length).Select(x => all[Next(all.Length)])).ToArray();
            for (var i = password.Length - 1; i > 0; i--)
            {
                var j = Next(i + 1);
                var swap = password[i];
                password[i] = password[j];
                password[j] = swap;
            }

            return new string(password);
        }

        private static int Next(int maxValue)
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }
    }
}
