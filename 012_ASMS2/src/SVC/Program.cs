using System;
using ASMS2.Common;
using ASMS2.DAL;


namespace ASMS2.SVC
{
    public class BarcodeElementState
    {
        protected string v;
        protected string data;
        public bool required;
        public string defval = string.Empty;
        public string defdata = string.Empty;
        private string appMessage;

        public int PKIndex { get; set; }
        public string ErrMsg { get; set; }
        public string AppMessage { get => appMessage; set => appMessage = value; }
        public string Barcode { get; set; }
        /// <summary>
        /// Once expired, defdata is returned even if data was set.
        /// </summary>
        public string Data { get => IsTimeOut() ? defdata : SF.NZ(data); set => data = value; }
        public DateTime TimeStamp { get; set; }
        public TimeSpan timeout;
        /// <summary>
        /// A required field with no live value shows "?" instead of defval.
        /// </summary>
        public string Display { get => StringValue(required ? "?" : defval); }
        public virtual string StringValue(string defaults)
        {
            if (string.IsNullOrEmpty(v) || IsTimeOut()) return defaults;
            return SF.NZ(v);
        }
        public int IntValue { get => SF.Int(v); }
        public string Value { get => StringValue(defval); set => v = value; }
        public bool HasValue { get => !string.IsNullOrEmpty(Value); }
        /// <summary>
        /// Fields that are not required always count as valid.
        /// </summary>
        public bool HasValidValue { get => !required || HasValue; }
        public bool CheckValidValue(ref string errmsg)
        {
            bool bRet = HasValidValue;
            if (!bRet) errmsg = ErrMsg;
            return bRet;
        }
        public BarcodeElementState()
        {
            // With a nonzero timeout, the MinValue stamp makes a new element count as timed out
            // until a timestamp is set.
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public BarcodeElementState(bool req)
        {
            required = req;
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public override string ToString()
        {
            return Value;
        }
        public void InitValue()
        {
            v = null;
            appMessage = null;
            data = null;
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public bool IsTimeOut()
        {
            return IsTimeOut(DateTime.Now);
        }
        public bool IsTimeOut(DateTime t)
        {
            // A zero timeout means never expiring. Otherwise the strict comparison means that with
            // a stamp of 10:00 and a 5 minute timeout, 10:05 still counts as live and 10:05:01 has
            // expired.
            if (!timeout.Equals(TimeSpan.Zero) &&
                TimeStamp.Add(timeout) < t) return true;
            return false;
        }
        public void UpdateTimeStamp(DateTime t, bool bOverride)
        {
            // Only rows with a positive PKIndex are written. Without bOverride, the stamp only
            // moves forward, and never once the element has expired.
            if (PKIndex > 0 &&
                (bOverride || TimeStamp < t && !IsTimeOut(t)))
            {
                TimeStamp = t;
                (ASMS2SVC.dal as ASMS2DAL).Update_BarcodeTimeStamp(PKIndex, t);
            }
        }
        public void Cancel()
        {
            // The write below reads Value back through StringValue. So if the element has timed
            // out, defval is stored instead of "CANCEL".
            Value = "CANCEL";
            if (PKIndex > 0)
            {
                (ASMS2SVC.dal as ASMS2DAL).Update_BarcodeValue(PKIndex, Value);
            }
        }
    }

    public class BarcodeElementStateLocation : BarcodeElementState
    {
        public BarcodeElementStateLocation() : base(true)
        {
        }
        public override string StringValue(string defaults)
        {
            if (string.IsNullOrEmpty(v) || IsTimeOut()) return defaults;
            // For locations, Data is appended to the live value.
            return SF.NZ(v) + Data;
        }
    }
}
