/*
 * Pairs a key id with its key type; IsSameAs treats two values as the same only when both fields
 * match.
 */
namespace Zentevik.Pronto.Editor
{
	public struct KeyInfo
	{
		public KeyId	Id;
		public KeyType	Type;

		public KeyInfo(KeyId Id, KeyType Type)
		{
			this.Id		= Id;
			this.Type	= Type;

			return;
		}

        public bool IsSameAs(KeyInfo refKeyInfo)
        {
            if (Id != refKeyInfo.Id)
                return false;

            if (Type != refKeyInfo.Type)
                return false;

            return true;
        }

    }

}
