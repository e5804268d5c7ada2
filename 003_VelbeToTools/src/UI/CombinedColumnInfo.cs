/*
 * Holds one column as seen on both sides of a comparison: a shared name, the left and right
 * values, and flags for difference, header, virtual and text-area display, plus a sort key.
 */
namespace VelbeTo.Tools.UI
{
    /// <summary>
    /// Every flag is set independently by callers; nothing here derives IsDifferent from LeftValue
    /// and RightValue.
    /// </summary>
    public class CombinedColumnInfo
    {
        #region Vars

        string FName;
        object FLeftValue;
        object FRightValue;
        bool FAllowDifference;
        bool FIsHeader;
        bool FIsDifferent;
        bool FIsVirtual;
        int FSort;
        bool FIsTextArea;

        #endregion

        #region Constructors

        public CombinedColumnInfo()
        {
            
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return FName; }
            set { FName = value; }
        }

        public object LeftValue
        {
            get { return FLeftValue; }
            set { FLeftValue = value; }
        }

        public object RightValue
        {
            get { return FRightValue; }
            set { FRightValue = value; }
        }

        public bool AllowDifference
        {
            get { return FAllowDifference; }
            set { FAllowDifference = value; }
        }

        public bool IsHeader
        {
            get { return FIsHeader; }
            set { FIsHeader = value; }
        }

        public bool IsDifferent
        {
            get { return FIsDifferent; }
            set { FIsDifferent = value; }
        }

        public bool IsVirtual
        {
            get { return FIsVirtual; }
            set { FIsVirtual = value; }
        }

        public int Sort
        {
            get { return FSort; }
            set { FSort = value; }
        }

        public bool IsTextArea
        {
            get { return FIsTextArea; }
            set { FIsTextArea = value; }
        }

        #endregion

        /// <summary>
        /// Returning Name makes lists of these show by column name, and the result is null when
        /// Name was never set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
