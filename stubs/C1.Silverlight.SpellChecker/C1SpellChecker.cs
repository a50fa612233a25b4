// Stands in for ComponentOne's C1.Silverlight.SpellChecker: a spell checker holding the dictionary it was given.
// It reads the dictionary stream whole and keeps it; it checks no words.
using System;
using System.IO;

namespace C1.Silverlight.SpellChecker
{
    public class C1SpellChecker
    {
        private readonly SpellDictionary mainDictionary = new SpellDictionary();

        public SpellDictionary MainDictionary
        {
            get { return mainDictionary; }
        }
    }

    public class SpellDictionary
    {
        public byte[] Data { get; private set; }

        public bool IsLoaded
        {
            get { return Data != null; }
        }

        public void Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Data = copy.ToArray();
            }
        }
    }
}
