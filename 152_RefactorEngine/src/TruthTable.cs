/*
 * Keeps two separate BitGroupCollections, the true sub-domain and the false sub-domain. Both are
 * created empty in the constructor and exposed by reference through getter-only properties, so
 * callers fill them directly. The length properties count the groups in each list, and
 * DomainLength is their sum.
 */
namespace Refactor_Engine
{
    public class TruthTable
    {
        private BitGroupCollection _TrueSubDomain;
        private BitGroupCollection _FalseSubDomain;

        public TruthTable()
        {
            _TrueSubDomain = new BitGroupCollection();
            _FalseSubDomain = new BitGroupCollection();
        }

        /// <summary>
        /// Conversion is delegated to BitGroupCollection.ToLongArray for the true list.
        /// </summary>
        public long[] GetTrueDomainArray()
        {
            return TrueSubDomain.ToLongArray();
        }

        public long[] GetFalseDomainArray()
        {
            return FalseSubDomain.ToLongArray();
        }

        /// <summary>
        /// Counts groups, not distinct values. For example, 3 true groups and 2 false groups give
        /// 5.
        /// </summary>
        public long DomainLength
        {
            get
            {
                return (TrueDomainLength + FalseDomainLength);
            }
        }

        public long TrueDomainLength
        {
            get
            {
                return TrueSubDomain.Count;
            }
        }

        public long FalseDomainLength
        {
            get
            {
                return FalseSubDomain.Count;
            }
        }

        /// <summary>
        /// There is no setter, but the live collection is returned, so anything added through it
        /// changes TrueDomainLength and DomainLength.
        /// </summary>
        public BitGroupCollection TrueSubDomain
        {
            get
            {
                return _TrueSubDomain;
            }
        }

        public BitGroupCollection FalseSubDomain
        {
            get
            {
                return _FalseSubDomain;
            }
        }
    }

}
