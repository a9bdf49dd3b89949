/*
 * Wraps a native label library through P/Invoke so managed code can load, save, draw and print a
 * label, and can add, list, inspect, change, reorder and delete the objects on it. No label handle
 * is passed to any native call, so every call acts on whatever label the native library currently
 * holds. Each BOOL-returning wrapper over an int result maps exactly -1 to BOOL.TRUE and every
 * other value to BOOL.FALSE. The attribute classes keep a private packed record that mirrors the
 * native layout: their UnmanagedPtr getter copies it into a new HGlobal block for a call, and
 * their setter reads a filled block back. Variable-size queries call the native function twice,
 * first with a zero buffer to learn the byte count and then with a buffer of that size.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Dymo
{
    /// <summary>
    /// Static facade with no fields of its own apart from the ObjectType table and nested types.
    /// The private externs are imported under different managed names, so the public wrappers can
    /// keep the native names and convert the int results to BOOL.
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// The order must stay aligned with OBJECT_TYPE, because each AddObject overload selects
        /// its type string by that index; for example, the GraphicAttributes overload passes
        /// ObjectType[2], which is "GRAPHIC".
        /// </summary>
        public static string[] ObjectType = new string[] { "TEXT", "ADDRESS", "GRAPHIC", "RECTANGLE", "LINE", "BARCODE", "COUNTER", "DATE-TIME", "CIRCULAR-TEXT"};

        /// <summary>
        /// The wrapper below reports success only when this call returns -1.
        /// </summary>
        [DllImport("labels", EntryPoint = "ReadLabelFile")]
        private static extern int ReadPrivateLabelFile(string strLabelFile);

        [DllImport("labels", EntryPoint = "WriteLabelFile")]
        private static extern int WritePrivateLabelFile(string strLabelFile);

        /// <summary>
        /// bShowDialog is marshalled as a 4-byte int because BOOL is an int-based enum.
        /// </summary>
        [DllImport("labels", EntryPoint = "PrintLabel")]
        private static extern int PrintPrivateLabel(string strDeviceName, string strPort, int iQuantity, BOOL bShowDialog);

        /// <summary>
        /// HDC is a raw device-context handle that the caller owns; nothing here creates or
        /// releases it.
        /// </summary>
        [DllImport("labels", EntryPoint = "Output")]
        private static extern int PrivateOutput(IntPtr HDC);

        /// <summary>
        /// Same as Output, but X and Y are passed through to place the output.
        /// </summary>
        [DllImport("labels", EntryPoint = "OutputXY")]
        private static extern int PrivateOutputXY(int X, int Y, IntPtr HDC);

        [DllImport("labels", EntryPoint = "DrawLabel")]
        public static extern void DrawLabel(IntPtr HDC);

        [DllImport("labels", EntryPoint = "SetZoom")]
        public static extern void SetZoom(int iPercent);

        [DllImport("labels", EntryPoint = "SetShadow")]
        public static extern void SetShadow(BOOL bShadow);

        /// <summary>
        /// The native side fills the caller's LabelInfo in place; its two name fields are fixed
        /// 64-byte inline strings.
        /// </summary>
        [DllImport("labels", EntryPoint = "GetLabelInfo")]
        public static extern void GetLabelInfo(ref LabelInfo oLabelInfo);

        /// <summary>
        /// Any result other than -1 is reported as FALSE, including 0 and positive values; for
        /// example, a native return of 0 gives BOOL.FALSE.
        /// </summary>
        public static BOOL ReadLabelFile(string strLabelFile)
        {
            int iRet;
            iRet = ReadPrivateLabelFile(strLabelFile);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }
        /// <summary>
        /// Uses the same -1 means TRUE mapping as ReadLabelFile.
        /// </summary>
        public static BOOL WriteLabelFile(string strLabelFile)
        {
            int iRet;
            iRet = WritePrivateLabelFile(strLabelFile);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }
        /// <summary>
        /// Passes all four arguments straight through; iQuantity is not checked here, so zero or
        /// negative counts reach the native call as given.
        /// </summary>
        public static BOOL PrintLabel(string strDeviceName, string strPort, int iQuantity, BOOL bShowDialog)
        {
            int iRet;
            iRet = PrintPrivateLabel(strDeviceName, strPort, iQuantity, bShowDialog);
            if (iRet != -1)
                return Dymo.Printer.BOOL.FALSE;
            else
                return Dymo.Printer.BOOL.TRUE;
        }
        /// <summary>
        /// Returns TRUE only for a native result of -1.
        /// </summary>
        public static BOOL Output(IntPtr HDC)
        {
            int iRet;

            iRet = PrivateOutput(HDC);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }
        /// <summary>
        /// Returns TRUE only for a native result of -1.
        /// </summary>
        public static BOOL OutputXY(int X, int Y, IntPtr HDC)
        {
            int iRet;

            iRet = PrivateOutputXY(X, Y, HDC);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        /// <summary>
        /// Takes a byte buffer and its size and returns the number of bytes the name list needs;
        /// the public overload relies on that count.
        /// </summary>
        [DllImport("labels", EntryPoint = "GetLabelNames")]
        private static extern int GetLabelNames(byte[] oSB, int nBytes);

        /// <summary>
        /// Returns the names as an array of strings built from fixed 64-byte ASCII records, with
        /// NUL padding trimmed from each. For example, a reported size of 129 bytes produces
        /// records at offsets 0 and 64, so two names; the loop bound iBytes - 1 stops before a
        /// record could start at 128.
        /// </summary>
        public static string[] GetLabelNames()
        {
            ArrayList A = new ArrayList();

            byte[] oSB = null;
            // The first call passes a null array as a size query, and its return value becomes the
            // exact buffer length for the second call.
            int iBytes = GetLabelNames(oSB, 1024);
            oSB = new byte[iBytes];
            // The second call fills the buffer; its return value is ignored, and the size from the
            // first call decides how many records are read.
            GetLabelNames(oSB, iBytes);
            // Each step reads a full 64 bytes, so the buffer has to hold whole records for
            // GetString to stay in range.
            for (int i = 0; i < (iBytes - 1); i += 64)
                A.Add(Encoding.ASCII.GetString(oSB, i, 64).Trim('\0'));

            return (string[])A.ToArray(typeof(string));
        }

        /// <summary>
        /// Starts a new label by name inside the native library, which affects every later call
        /// that works on the current label.
        /// </summary>
        [DllImport("labels", EntryPoint = "NewLabel")]
        public static extern void NewLabel(string strLabelName);

        [DllImport("labels", EntryPoint = "IsModified")]
        public static extern BOOL IsModified();

        /// <summary>
        /// Passes the new modified flag to the native library; the returned BOOL is given to the
        /// caller unchanged.
        /// </summary>
        [DllImport("labels", EntryPoint = "SetModified")]
        public static extern BOOL SetModified(BOOL bState);

        /// <summary>
        /// Native entry point for all object kinds: the first string names the kind, and oAttr
        /// points at a kind-specific packed record. Strings are sent as ANSI.
        /// </summary>
        [DllImport("labels", EntryPoint = "AddObject", CharSet = CharSet.Ansi)]
        private static extern int AddObject(string str, string strObjectName, RECT oRect, ROTATION eRotation, IntPtr oAttr);
        /// <summary>
        /// Text overload: Attr.UnmanagedPtr allocates an HGlobal copy of the record, and
        /// FreeHGlobal after the call pairs with that allocation. The native result is returned as
        /// is, with no -1 mapping.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, TextAttributes Attr)
        {
            int iRet;
            IntPtr attrPtr;

            attrPtr = Attr.UnmanagedPtr;
            iRet = AddObject(ObjectType[0], strObjectName, oRect, eRotation, attrPtr);
            Marshal.FreeHGlobal(attrPtr);
            return iRet;
        }
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, AddressAttributes Attr)
        {
            int iRet;
            IntPtr attrPtr;

            attrPtr = Attr.UnmanagedPtr;
            iRet = AddObject(ObjectType[1], strObjectName, oRect, eRotation, attrPtr);
            Marshal.FreeHGlobal(attrPtr);
            return iRet;
        }
        /// <summary>
        /// GraphicAttributes is a plain struct with no UnmanagedPtr, so it is marshalled here into
        /// CoTaskMem and released with the matching FreeCoTaskMem.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, GraphicAttributes oAttr)
        {
            int iRet = 0;

            GraphicAttributes attrs = oAttr;
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(attrs));
            Marshal.StructureToPtr(attrs, ptr, true);

            iRet = AddObject(ObjectType[2], strObjectName, oRect, eRotation, ptr);

            Marshal.FreeCoTaskMem(ptr);
            return iRet;
        }
        /// <summary>
        /// RectAttributes is a class with sequential layout, so Marshal.SizeOf and StructureToPtr
        /// accept it directly and give its 16-byte packed form.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, RectAttributes oAttr)
        {
            int iRet = 0;
            IntPtr ptr = IntPtr.Zero;
            ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(oAttr));
            Marshal.StructureToPtr(oAttr, ptr, true);

            iRet = AddObject(ObjectType[3], strObjectName, oRect, eRotation, ptr);

            Marshal.FreeCoTaskMem(ptr);
            return iRet;
        }
        /// <summary>
        /// LineAttributes is marshalled the same way as the rectangle record, using CoTaskMem
        /// allocation and release.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, LineAttributes oAttr)
        {
            int iRet = 0;
            IntPtr ptr = IntPtr.Zero;
            ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(oAttr));
            Marshal.StructureToPtr(oAttr, ptr, true);

            iRet = AddObject(ObjectType[4], strObjectName, oRect, eRotation, ptr);

            Marshal.FreeCoTaskMem(ptr);
            return iRet;
        }
        /// <summary>
        /// The barcode record keeps its text inline, so the single block from UnmanagedPtr is the
        /// only allocation to release.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, BarcodeAttributes oAttr)
        {
            int iRet;
            IntPtr attrs = oAttr.UnmanagedPtr;
            iRet = AddObject(ObjectType[5], strObjectName, oRect, eRotation, attrs);

            Marshal.FreeHGlobal(attrs);
            return iRet;
        }
        /// <summary>
        /// Counter overload: the HGlobal block from UnmanagedPtr is released once the native call
        /// returns.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, CounterAttributes oAttr)
        {
            int iRet = 0;
            IntPtr ptr = IntPtr.Zero;
            ptr = oAttr.UnmanagedPtr;

            iRet = AddObject(ObjectType[6], strObjectName, oRect, eRotation, ptr);
            Marshal.FreeHGlobal(ptr);
            return iRet;
        }
        /// <summary>
        /// Date-time overload: the block comes from UnmanagedPtr and is freed with FreeHGlobal,
        /// which pairs with the getter's AllocHGlobal.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, DateTimeAttributes oAttr)
        {
            int iRet = 0;
            IntPtr ptr = IntPtr.Zero;
            ptr = oAttr.UnmanagedPtr;

            iRet = AddObject(ObjectType[7], strObjectName, oRect, eRotation, ptr);

            Marshal.FreeHGlobal(ptr);
            return iRet;
        }
        /// <summary>
        /// The record copy points at the text buffer owned by oAttr, so oAttr must stay reachable
        /// until the native call returns; only the record block is freed here.
        /// </summary>
        public static int AddObject(string strObjectName, RECT oRect, Dymo.Printer.ROTATION eRotation, CircularTextAttributes oAttr)
        {
            int iRet;
            IntPtr ptr = oAttr.UnmanagedPtr;

            iRet = AddObject(ObjectType[8], strObjectName, oRect, eRotation, ptr);

            Marshal.FreeHGlobal(ptr);
            return iRet;
        }

        /// <summary>
        /// These numeric codes are what ObjectInfo.ObjType holds, and SetAttributes and
        /// GetAttributes switch on them. They match the ObjectType indexes.
        /// </summary>
        public enum OBJECT_TYPE
        {
            TEXT = 0, ADDRESS = 1, GRAPHIC = 2, RECTANGLE = 3, LINE = 4, BARCODE = 5,
            COUNTER = 6, DATE_TIME = 7, CIRCULAR_TEXT = 8
        }

        /// <summary>
        /// With a zero buffer and zero size this returns the number of bytes needed for all object
        /// records.
        /// </summary>
        [DllImport("labels", EntryPoint = "EnumLabelObjects")]
        private static extern int EnumLabelObjects(IntPtr iBuffer, int nBytes);
        /// <summary>
        /// Returns the label's objects as an array of ObjectInfo. The array length is the byte
        /// count divided by the 92-byte packed record size (4 + 4 + 64 + 16 + 4). For example, 276
        /// bytes gives 3 entries. A reported size of zero returns an empty array without allocating
        /// anything.
        /// </summary>
        public static ObjectInfo[] EnumLabelObjects()
        {
            ObjectInfo[] oOIA;
            int i;
            // Despite the name iError, this value is used only as a byte count.
            int iError = EnumLabelObjects(IntPtr.Zero, 0);
            int iPos;
            IntPtr pBuf;
            IntPtr pTemp;
            int iSize = Marshal.SizeOf(new ObjectInfo());

            if (iError == 0)
            {
                oOIA = new ObjectInfo[0];
                return oOIA;
            }
            // Unmanaged scratch buffer of exactly the reported size; it is released after the
            // records are copied out.
            pBuf = Marshal.AllocCoTaskMem(iError);
            oOIA = new ObjectInfo[(iError / iSize)];
            iPos = EnumLabelObjects(pBuf, iError);

            pTemp = pBuf;
            // Each record is copied into a managed struct, and the pointer then advances by the
            // marshalled size, so the stride always matches iSize.
            for (i = 0; i < oOIA.Length; i++)
            {
                oOIA[i] = (ObjectInfo)Marshal.PtrToStructure(pTemp, typeof(ObjectInfo));
                pTemp = pTemp + Marshal.SizeOf(oOIA[i]);
            }
            // The managed copies, including their name strings, do not refer to the freed buffer.
            Marshal.FreeCoTaskMem(pBuf);
            return oOIA;
        }

        [DllImport("labels", EntryPoint = "EnumVariableObjects")]
        private static extern int EnumVariableObjects(IntPtr iBuffer, int nBytes);

        /// <summary>
        /// Uses the same two-call sizing and 92-byte stride as EnumLabelObjects, but asks the
        /// native library for its variable objects.
        /// </summary>
        public static ObjectInfo[] EnumVariableObjects()
        {
            ObjectInfo[] oOIA;
            int i;
            int iErr = EnumVariableObjects(IntPtr.Zero, 0);
            int iPos;
            IntPtr pBuf;
            IntPtr pTemp;
            int iSize = Marshal.SizeOf(new ObjectInfo());

            if (iErr == 0)
            {
                oOIA = new ObjectInfo[0];
                return oOIA;
            }
            pBuf = Marshal.AllocCoTaskMem(iErr);
            oOIA = new ObjectInfo[(iErr / iSize)];
            iPos = EnumVariableObjects(pBuf, iErr);

            pTemp = pBuf;
            for (i = 0; i < oOIA.Length; i++)
            {
                oOIA[i] = (ObjectInfo)Marshal.PtrToStructure(pTemp, typeof(ObjectInfo));
                pTemp = pTemp + Marshal.SizeOf(oOIA[i]);
            }
            Marshal.FreeCoTaskMem(pBuf);
            return oOIA;
        }

        [DllImport("labels", EntryPoint = "WhichObject")]
        public static extern int WhichObject(int X, int Y);

        [DllImport("labels", EntryPoint = "ObjectsAt")]
        private static extern int ObjectsAt(int X, int Y, IntPtr iBuffer, int nBytes);

        /// <summary>
        /// Lists the objects at a point. Unlike the two enumerators, this one also treats a
        /// negative size as empty, so any result of zero or less returns an empty array.
        /// </summary>
        public static ObjectInfo[] ObjectsAt(int X, int Y)
        {
            ObjectInfo[] oOIA;
            int i;
            int iErr = ObjectsAt(X, Y, IntPtr.Zero, 0);
            int iPos;
            IntPtr pBuf;
            IntPtr pTemp;
            int iSize = Marshal.SizeOf(new ObjectInfo());

            if (iErr <= 0)
            {
                return new ObjectInfo[0];
            }
            pBuf = Marshal.AllocCoTaskMem(iErr);
            oOIA = new ObjectInfo[(iErr / iSize)];
            // The second call gets the same X and Y as the size query, so the buffer matches what
            // was counted.
            iPos = ObjectsAt(X, Y, pBuf, iErr);

            pTemp = pBuf;
            for (i = 0; i < oOIA.Length; i++)
            {
                oOIA[i] = (ObjectInfo)Marshal.PtrToStructure(pTemp, typeof(ObjectInfo));
                pTemp = pTemp + Marshal.SizeOf(oOIA[i]);
            }
            Marshal.FreeCoTaskMem(pBuf);
            return oOIA;
        }

        /// <summary>
        /// Takes the barcode type as a raw int, so callers pass a BarcodeAttributes.BARCODE_TYPE
        /// value cast to int.
        /// </summary>
        [DllImport("labels", EntryPoint = "ValidateBarCode")]
        public static extern int ValidateBarCode(string strBarcode, int eBCType);

        [DllImport("labels", EntryPoint = "CopyToClipboard")]
        private static extern BOOL CopyToClipboard(int[] iObjectIDs);

        [DllImport("labels", EntryPoint = "PasteFromClipBoard")]
        public static extern BOOL PasteFromClipBoard();

        /// <summary>
        /// Looks up an object by name and returns an int, taken straight from the native call with
        /// no mapping.
        /// </summary>
        [DllImport("labels", EntryPoint = "FindObject")]
        public static extern int FindObject(string strName);

        [DllImport("labels", EntryPoint = "DeleteLabelObject")]
        private static extern int DeletePrivateLabelObject(int iObjectID);

        /// <summary>
        /// Returns TRUE only for a native result of -1.
        /// </summary>
        public static BOOL DeleteLabelObject(int iObjectID)
        {
            int iRet = DeletePrivateLabelObject(iObjectID);

            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        [DllImport("labels", EntryPoint = "BringObjectToFront")]
        private static extern int BringPrivateObjectToFront(int iObjectID);
        /// <summary>
        /// Same -1 mapping; changes only the object's drawing order.
        /// </summary>
        public static BOOL BringObjectToFront(int iObjectID)
        {
            int iRet;

            iRet = BringPrivateObjectToFront(iObjectID);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        [DllImport("labels", EntryPoint = "SendObjectToBack")]
        private static extern int SendPrivateObjectToBack(int iObjectID);
        /// <summary>
        /// Counterpart of BringObjectToFront, with the same -1 mapping.
        /// </summary>
        public static BOOL SendObjectToBack(int iObjectID)
        {
            int iRet;

            iRet = SendPrivateObjectToBack(iObjectID);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        /// <summary>
        /// Takes the object ID and a pointer to the packed record for that object's kind.
        /// </summary>
        [DllImport("labels", EntryPoint = "SetAttributesEx")]
        private static extern int PSetAttributes(int iObjectID, IntPtr oAttr);
        /// <summary>
        /// Looks up the object's kind with GetInfo, requires oAttr's exact runtime type to match,
        /// builds an HGlobal record, sends it, and frees it. Subclasses are rejected because the
        /// check uses type equality. A null oAttr fails at GetType. If GetInfo does not report
        /// TRUE, the method returns FALSE before any checks.
        /// </summary>
        public static BOOL SetAttributes(int iObjectID, object oAttr)
        {
            int iErr;
            IntPtr pData;
            ObjectInfo PI = new ObjectInfo();

            PI.ObjID = iObjectID;
            // GetInfo fills ObjType for the given ID, and the switch depends on that value.
            if (GetInfo(ref PI) == BOOL.FALSE)
                return BOOL.FALSE;
            switch (PI.ObjType)
            {
                case (int)OBJECT_TYPE.TEXT:
                    // A GraphicAttributes or LineAttributes struct passed as object is boxed, but
                    // GetType still reports the struct type, so the comparison works for value
                    // types too.
                    if (oAttr.GetType() != typeof(TextAttributes))
                        throw new Exception("Object must be of type TextAttributes");
                    pData = ((TextAttributes)oAttr).UnmanagedPtr;
                    break;
                case (int)OBJECT_TYPE.ADDRESS:
                    if (oAttr.GetType() != typeof(AddressAttributes))
                        throw new Exception("Object type must be of type AddressAttributes");
                    pData = ((AddressAttributes)oAttr).UnmanagedPtr;
                    break;
                case (int)OBJECT_TYPE.GRAPHIC:
                    if (oAttr.GetType() != typeof(GraphicAttributes))
                        throw new Exception("Object must be of type GraphicAttributes");
                    // Graphic, rectangle and line records have no UnmanagedPtr, so they are
                    // marshalled here into HGlobal; every branch then pairs with the single
                    // FreeHGlobal after the switch.
                    pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GraphicAttributes)));
                    Marshal.StructureToPtr((GraphicAttributes)oAttr, pData, true);
                    break;
                case (int)OBJECT_TYPE.RECTANGLE:
                    if (oAttr.GetType() != typeof(RectAttributes))
                        throw new Exception("Object must be of type RectAttributes");
                    pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RectAttributes)));
                    Marshal.StructureToPtr((RectAttributes)oAttr, pData, true);
                    break;
                case (int)OBJECT_TYPE.LINE:
                    if (oAttr.GetType() != typeof(LineAttributes))
                        throw new Exception("Object must be of type LineAttributes");
                    pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LineAttributes)));
                    Marshal.StructureToPtr((LineAttributes)oAttr, pData, true);
                    break;
                case (int)OBJECT_TYPE.BARCODE:
                    if (oAttr.GetType() != typeof(BarcodeAttributes))
                        throw new Exception("Object must be of type BarcodeAttributes");
                    pData = ((BarcodeAttributes)oAttr).UnmanagedPtr;
                    break;
                case (int)OBJECT_TYPE.COUNTER:
                    if (oAttr.GetType() != typeof(CounterAttributes))
                        throw new Exception("Object type does not match object ID");
                    pData = ((CounterAttributes)oAttr).UnmanagedPtr;
                    break;
                case (int)OBJECT_TYPE.DATE_TIME:
                    if (oAttr.GetType() != typeof(DateTimeAttributes))
                        throw new Exception("Object type does not match object ID");
                    pData = ((DateTimeAttributes)oAttr).UnmanagedPtr;
                    break;
                case (int)OBJECT_TYPE.CIRCULAR_TEXT:
                    if (oAttr.GetType() != typeof(CircularTextAttributes))
                        throw new Exception("Object type does not match object ID");
                    pData = ((CircularTextAttributes)oAttr).UnmanagedPtr;
                    break;
                // Any ObjType outside the nine known codes throws instead of sending a record of
                // unknown shape.
                default:
                    throw new Exception("Unknown object type for this operation");
            }

            // The native call reads the record before it returns, so the block can be released
            // right after.
            iErr = PSetAttributes(iObjectID, pData);
            Marshal.FreeHGlobal(pData);

            if (iErr != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        /// <summary>
        /// Called with a zero pointer it returns a length, which is used to size the text buffer;
        /// called with a prepared record it fills that record.
        /// </summary>
        [DllImport("labels", EntryPoint = "GetAttributesEx")]
        private static extern int GetPrivateAttributesEx(int iObjectID, IntPtr oAttr);

        /// <summary>
        /// Returns a new attribute object of the type matching the object's kind, boxed as object,
        /// or null when GetInfo does not report TRUE or the kind is unknown. Kinds with text first
        /// ask for the text length, then build an outer record whose pointer leads to a text block
        /// whose pointer leads to a buffer of that length. The native call fills them, and the
        /// result is copied back through the attribute's UnmanagedPtr setter.
        /// </summary>
        public static object GetAttributes(int iObjectID)
        {
            int iErr;
            object oRet;
            ObjectInfo PI = new ObjectInfo();

            PI.ObjID = iObjectID;
            if (GetInfo(ref PI) == BOOL.FALSE)
                return null;

            switch (PI.ObjType)
            {
                case (int)OBJECT_TYPE.TEXT:
                    {
                        int iLen;
                        IntPtr pData = new IntPtr(0);
                        TextAttributes TA = new TextAttributes();
                        PTextBlockAttributes PTBA = new PTextBlockAttributes();
                        PTextAttributes PTA = new PTextAttributes();
                        // Size query: a zero pointer makes the native side report how many bytes
                        // the text needs.
                        iLen = GetPrivateAttributesEx(iObjectID, IntPtr.Zero);
                        // The native call writes the text into this buffer. After the copy-back,
                        // the buffer belongs to TA's text block, whose finalizer frees it.
                        PTBA.m_Text = Marshal.AllocHGlobal(iLen);

                        // The text block record is placed in its own block, and the outer record
                        // stores its address in TextInfo.
                        PTA.TextInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                        Marshal.StructureToPtr(PTBA, PTA.TextInfo, true);
                        // The outer record is written last, so its TextInfo already points at the
                        // marshalled text block.
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                        Marshal.StructureToPtr(PTA, pData, true);

                        // Fills the outer record, the text block and the text buffer in place.
                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        // The setter reads the outer record and then the text block at TextInfo
                        // into a new TextBlockAttributes, so nothing read later depends on pData.
                        TA.UnmanagedPtr = pData;

                        // Only the two record blocks are freed here; the text buffer stays alive
                        // for TA.
                        Marshal.FreeHGlobal(pData);
                        Marshal.FreeHGlobal(PTA.TextInfo);
                        return TA;
                    }
                // Uses the same three-level layout as text, with PAddressAttributes as the outer
                // record.
                case (int)OBJECT_TYPE.ADDRESS:
                    {
                        int iLen;
                        IntPtr pData = new IntPtr(0);
                        AddressAttributes AA = new AddressAttributes();
                        PAddressAttributes PAA = new PAddressAttributes();
                        PTextBlockAttributes PTBA = new PTextBlockAttributes();
                        iLen = GetPrivateAttributesEx(iObjectID, IntPtr.Zero);
                        PTBA.m_Text = Marshal.AllocHGlobal(iLen);

                        PAA.TextInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                        Marshal.StructureToPtr(PTBA, PAA.TextInfo, true);
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PAddressAttributes)));
                        Marshal.StructureToPtr(PAA, pData, true);

                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        AA.UnmanagedPtr = pData;

                        Marshal.FreeHGlobal(pData);
                        Marshal.FreeHGlobal(PAA.TextInfo);
                        return AA;
                    }
                // Fixed-size record with no separate text buffer, so a single block sized to
                // GraphicAttributes is filled and copied out.
                case (int)OBJECT_TYPE.GRAPHIC:
                    {
                        IntPtr pData = new IntPtr(0);
                        GraphicAttributes GA = new GraphicAttributes();

                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GraphicAttributes)));
                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        GA = (GraphicAttributes)Marshal.PtrToStructure(pData, typeof(GraphicAttributes));

                        Marshal.FreeHGlobal(pData);
                        return GA;
                    }
                // Same single-block pattern as the graphic case, using the rectangle record.
                case (int)OBJECT_TYPE.RECTANGLE:
                    {
                        IntPtr pData = new IntPtr(0);
                        RectAttributes RA = new RectAttributes();
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RectAttributes)));
                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        RA = (RectAttributes)Marshal.PtrToStructure(pData, typeof(RectAttributes));

                        Marshal.FreeHGlobal(pData);
                        return RA;
                    }
                // Same single-block pattern, using the line record.
                case (int)OBJECT_TYPE.LINE:
                    {
                        IntPtr pData = new IntPtr(0);
                        LineAttributes LN = new LineAttributes();
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LineAttributes)));
                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        LN = (LineAttributes)Marshal.PtrToStructure(pData, typeof(LineAttributes));

                        Marshal.FreeHGlobal(pData);
                        return LN;
                    }
                // The barcode text is inline in the 256-character field, so no length query is
                // needed and one block holds everything.
                case (int)OBJECT_TYPE.BARCODE:
                    {
                        IntPtr pData = new IntPtr(0);
                        BarcodeAttributes BA = new BarcodeAttributes();
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PBarcodeAttributes)));
                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        BA.UnmanagedPtr = pData;

                        Marshal.FreeHGlobal(pData);
                        return BA;
                    }
                // Counter values keep their display settings in a text block, so this case uses
                // the three-level pattern of the text case.
                case (int)OBJECT_TYPE.COUNTER:
                    {
                        int iLen;
                        IntPtr pData = new IntPtr(0);
                        CounterAttributes CA = new CounterAttributes();
                        PTextBlockAttributes PTBA = new PTextBlockAttributes();
                        PCounterAttributes PCA = new PCounterAttributes();
                        iLen = GetPrivateAttributesEx(iObjectID, IntPtr.Zero);
                        // The length query sizes the text buffer, which passes to CA.TA with the
                        // copied text block.
                        PTBA.m_Text = Marshal.AllocHGlobal(iLen);

                        // Nested text block for the counter, linked from PCA.TextInfo.
                        PCA.TextInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                        Marshal.StructureToPtr(PTBA, PCA.TextInfo, true);
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PCounterAttributes)));
                        Marshal.StructureToPtr(PCA, pData, true);

                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        CA.UnmanagedPtr = pData;

                        Marshal.FreeHGlobal(pData);
                        Marshal.FreeHGlobal(PCA.TextInfo);
                        return CA;
                    }
                // Date-time follows the text pattern, but it also re-reads the outer record after
                // the fill before freeing anything.
                case (int)OBJECT_TYPE.DATE_TIME:
                    {
                        int iLen;
                        IntPtr pData = new IntPtr(0);
                        DateTimeAttributes DA = new DateTimeAttributes();
                        PDateTimeAttributes PDA = new PDateTimeAttributes();
                        PTextBlockAttributes PTBA = new PTextBlockAttributes();
                        iLen = GetPrivateAttributesEx(iObjectID, IntPtr.Zero);
                        PTBA.m_Text = Marshal.AllocHGlobal(iLen);

                        PDA.TextInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                        Marshal.StructureToPtr(PTBA, PDA.TextInfo, true);
                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PDateTimeAttributes)));
                        Marshal.StructureToPtr(PDA, pData, true);

                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        // Re-reading gives PDA the TextInfo address as it stands in the filled
                        // record, and that address is the one freed below.
                        PDA = (PDateTimeAttributes)Marshal.PtrToStructure(pData, typeof(PDateTimeAttributes));

                        // The setter copies the nested text block into DA.TA.TBA, taking over the
                        // text buffer.
                        DA.UnmanagedPtr = pData;

                        Marshal.FreeHGlobal(pData);
                        Marshal.FreeHGlobal(PDA.TextInfo);
                        return DA;
                    }
                // Circular text has no nested block: the text buffer hangs directly off PText in
                // the outer record.
                case (int)OBJECT_TYPE.CIRCULAR_TEXT:
                    {
                        int lLen;
                        IntPtr pData = new IntPtr(0);
                        CircularTextAttributes CTA = new CircularTextAttributes();
                        lLen = GetPrivateAttributesEx(iObjectID, IntPtr.Zero);
                        PCircularTextAttributes PCTA = new PCircularTextAttributes();
                        PCTA.PText = Marshal.AllocHGlobal(lLen);

                        pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PCircularTextAttributes)));
                        Marshal.StructureToPtr(PCTA, pData, true);

                        iErr = GetPrivateAttributesEx(iObjectID, pData);

                        // The setter first frees CTA's current text buffer, if any, then adopts
                        // the filled PText, which CTA's finalizer later frees.
                        CTA.UnmanagedPtr = pData;
                        return CTA;
                    }

                // Unknown kinds return null, which is the same value returned when GetInfo does
                // not report TRUE, so callers cannot tell the two cases apart.
                default:
                    return null;
            }
        }

        [DllImport("labels", EntryPoint = "GetInfo")]
        private static extern int GetPrivateInfo(ref ObjectInfo obj);
        /// <summary>
        /// The caller sets obj.ObjID first; the native side fills the other fields in place.
        /// Returns TRUE only for -1.
        /// </summary>
        public static BOOL GetInfo(ref ObjectInfo obj)
        {
            int iRet = GetPrivateInfo(ref obj);

            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        [DllImport("labels", EntryPoint = "SetInfo")]
        private static extern int SetPrivateInfo(ref ObjectInfo obj);
        /// <summary>
        /// Sends the caller's ObjectInfo to the native side by reference; only a result of -1
        /// counts as TRUE.
        /// </summary>
        public static BOOL SetInfo(ref ObjectInfo obj)
        {
            int iRet = SetPrivateInfo(ref obj);

            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        [DllImport("labels", EntryPoint = "GetLabelMargins")]
        private static extern int GetPrivateLabelMargins(ref RECT oRect);

        /// <summary>
        /// Fills oRect in place; the result uses the usual -1 mapping.
        /// </summary>
        public static BOOL GetLabelMargins(ref RECT oRect)
        {
            int iRet;
            iRet = GetPrivateLabelMargins(ref oRect);
            if (iRet != -1)
                return BOOL.FALSE;
            else
                return BOOL.TRUE;
        }

        [DllImport("labels", EntryPoint = "SetPrinterModeState")]
        public static extern void SetPrinterModeState(BOOL bState);

        /// <summary>
        /// Backed by int so it marshals as the 4-byte flag the native records use; the BOOL_ names
        /// are aliases with the same values.
        /// </summary>
        public enum BOOL : int
        {
            FALSE = 0,
            TRUE = 1,
            BOOL_FALSE = FALSE,
            BOOL_TRUE = TRUE,
        }

        /// <summary>
        /// Marshalled as a 4-byte int inside LineAttributes.
        /// </summary>
        public enum ORIENTATION
        {
            HORIZONTAL,
            VERTICAL,
        }

        /// <summary>
        /// Marshalled as a 4-byte int inside RectAttributes.
        /// </summary>
        public enum BORDER
        {
            NONE,
            THIN,
            THICK,
        }

        [DllImport("labels", EntryPoint = "SaveLastLabel")]
        public static extern void SaveLastLabel();

        [DllImport("labels", EntryPoint = "LoadLastLabel")]
        public static extern void LoadLastLabel();

        [DllImport("labels", EntryPoint = "SetLabelBackground")]
        public static extern void SetLabelBackground(int Color);

        /// <summary>
        /// Four packed ints, 16 bytes in total, in the field order left, top, right, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// The constructor takes left, right, top, bottom, which differs from the field order;
            /// for example, new RECT(10, 200, 20, 80) gives left 10, top 20, right 200, bottom 80.
            /// </summary>
            public RECT(int left, int right, int top, int bottom)
            {
                this.left = left;
                this.right = right;
                this.top = top;
                this.bottom = bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Packed to 92 bytes. The enumerators use this size as the stride between records, so
        /// adding or resizing a field changes how many records are read. ObjName is a fixed 64-byte
        /// inline ANSI field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ObjectInfo
        {
            public int ObjID;
            public int ObjType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string ObjName;
            public RECT Size;
            public ROTATION Rotate;
        }

        /// <summary>
        /// Filled in place by GetLabelInfo; the two names are fixed 64-byte inline fields, and the
        /// sizes are POINT pairs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LabelInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string LabelName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string PaperName;
            public POINT PaperSize;
            public POINT BitMapSize;
            public int LabelCount;
            public POINT LabelSize;
        }

        /// <summary>
        /// Values are angles in degrees; ROTATION_0 is an alias of ROTATE_0.
        /// </summary>
        public enum ROTATION
        {
            ROTATE_0 = 0,
            ROTATION_0 = ROTATE_0,
            ROTATE_90 = 90,
            ROTATE_180 = 180,
            ROTATE_270 = 270,
        }

        /// <summary>
        /// Native text block layout. m_Text points at ANSI text in HGlobal memory owned by the
        /// managed wrapper. iJustify holds the justification in its low 4 bits and the no-shrink
        /// flag in bit 31. iEffects uses bit 0 for shadow and bit 1 for outline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PTextBlockAttributes
        {
            public IntPtr m_Text;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Font1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Font2;
            [MarshalAs(UnmanagedType.I4)]
            public uint iJustify;
            [MarshalAs(UnmanagedType.I4)]
            public int VertJustify;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL bMirrored;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL bVerticalText;
            [MarshalAs(UnmanagedType.U4)]
            public uint TextColor;
            [MarshalAs(UnmanagedType.U4)]
            public uint BackgroundColor;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL IsRichText;
            [MarshalAs(UnmanagedType.I4)]
            public int iEffects;
        }

        /// <summary>
        /// Managed wrapper over one text block record. Because its only instance field is that
        /// record and the layout is sequential, Marshal.PtrToStructure can read a native text block
        /// straight into a new instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class TextBlockAttributes
        {
            public enum JUSTIFY : uint
            {
                LEFT = 0,
                CENTER = 1,
                RIGHT = 2,
                CENTER_BLOCK = 3
            }

            /// <summary>
            /// Bit 31 set means shrink-to-fit is off. Setting true keeps only the low 4 justify
            /// bits; for example, 0x80000002 becomes 0x00000002, so right justification survives
            /// and the flag is cleared.
            /// </summary>
            public bool ShrinkToFit
            {
                get
                {
                    if ((oTBA.iJustify & 0x80000000) > 0)
                        return false;
                    return true;
                }
                set
                {
                    if (value == false)
                        oTBA.iJustify |= 0x80000000;
                    else
                        // mask off/clear the old value
                        oTBA.iJustify &= 0x0000000F;
                }
            }

            /// <summary>
            /// Reads and writes only the low 4 bits, leaving bit 31 alone; for example, 0x80000000
            /// set to CENTER becomes 0x80000001.
            /// </summary>
            public JUSTIFY Justify
            {
                get
                {
                    return (JUSTIFY)(oTBA.iJustify & 0x0000000F);
                }
                set
                {
                    // Clear the bottom 4 bits
                    oTBA.iJustify &= ~(0x0000000Fu);
                    // add in the new justify bits
                    oTBA.iJustify |= (uint)value;
                }
            }

            public enum VERTICAL_JUSTIFY
            {
                TOP,
                CENTER,
                BOTTON
            }

            /// <summary>
            /// Only instance field; its packed layout is exactly what this class marshals as, so
            /// new instance fields would change that layout.
            /// </summary>
            private PTextBlockAttributes oTBA = new PTextBlockAttributes();

            /// <summary>
            /// Defaults: black text on white, centred vertically, left justified, no effects, and
            /// both font strings set. m_Text stays zero until Text is assigned.
            /// </summary>
            public TextBlockAttributes()
            {
                // TEXT BLOCK ATTRIBUTES
                oTBA.TextColor = 0x000000;     // black
                oTBA.BackgroundColor = 0xFFFFFF;  // white
                oTBA.VertJustify = 1;          // Vertically Centered
                oTBA.iJustify = 0;                // Left justified
                ShadowEffect = false;       // no shadow
                OutlineEffect = false;       // no outline
                // Font strings have the form name, size, style; this produces "Verdana, 10,
                // Regular", which must fit the 64-byte field.
                oTBA.Font1 = System.String.Format("{0}, {1}, {2}", "Verdana", 10, "Regular");
                oTBA.Font2 = System.String.Format("{0}, {1}, {2}", "Verdana", 10, "Regular");
                oTBA.bVerticalText = BOOL.FALSE;
                oTBA.bMirrored = BOOL.FALSE;
            }

            /// <summary>
            /// Frees the owned text buffer. Any record copied out with UnmanagedPtr shares this
            /// pointer, so this object must outlive the native call that reads the copy.
            /// </summary>
            ~TextBlockAttributes()
            {

                if (oTBA.m_Text != IntPtr.Zero)
                    Marshal.FreeHGlobal(oTBA.m_Text);
            }

            /// <summary>
            /// Setting false masks with 0x000E, which clears bit 0 and everything above bit 3; for
            /// example, 3 becomes 2.
            /// </summary>
            public bool ShadowEffect
            {
                get
                {
                    if ((oTBA.iEffects & 0x0001) > 0)
                        return true;
                    else
                        return false;
                }
                set
                {
                    if (value == true)
                        oTBA.iEffects |= 0x0001;
                    else
                        oTBA.iEffects &= 0x000E;
                }
            }

            /// <summary>
            /// Setting false masks with 0x000D, which clears bit 1 in the same way; for example, 3
            /// becomes 1.
            /// </summary>
            public bool OutlineEffect
            {
                get
                {
                    if ((oTBA.iEffects & 0x0002) > 0)
                        return true;
                    else
                        return false;
                }
                set
                {
                    if (value == true)
                        oTBA.iEffects |= 0x0002;
                    else
                        oTBA.iEffects &= 0x000D;
                }
            }

            /// <summary>
            /// Get returns null while no text is set, because m_Text is zero. Set frees the old
            /// buffer before storing a fresh ANSI copy, so at most one buffer is owned at a time.
            /// </summary>
            public string Text
            {
                get { return Marshal.PtrToStringAnsi(oTBA.m_Text); }
                set
                {
                    if (oTBA.m_Text != IntPtr.Zero)
                        Marshal.FreeHGlobal(oTBA.m_Text);
                    oTBA.m_Text = Marshal.StringToHGlobalAnsi(value);
                }
            }

            /// <summary>
            /// Limited by the 64-byte inline field in the record.
            /// </summary>
            public string Font1
            {
                get { return oTBA.Font1; }
                set { oTBA.Font1 = value; }
            }
            public string Font2
            {
                get { return oTBA.Font2; }
                set { oTBA.Font2 = value; }
            }
            /// <summary>
            /// Stored as a plain int; the cast accepts any value without checking range.
            /// </summary>
            public VERTICAL_JUSTIFY VertJustify
            {
                get
                {
                    return (VERTICAL_JUSTIFY)oTBA.VertJustify;
                }
                set
                {
                    oTBA.VertJustify = (int)value;
                }
            }
            public BOOL bVerticalText
            {
                get
                {
                    return oTBA.bVerticalText;
                }
                set
                {
                    oTBA.bVerticalText = value;
                }
            }
            public BOOL bMirrored
            {
                get
                {
                    return oTBA.bMirrored;
                }
                set
                {
                    oTBA.bMirrored = value;
                }
            }
            public uint TextColor
            {
                get
                {
                    return oTBA.TextColor;
                }
                set
                {
                    oTBA.TextColor = value;
                }
            }
            public uint BackgroundColor
            {
                get
                {
                    return oTBA.BackgroundColor;
                }
                set
                {
                    oTBA.BackgroundColor = value;
                }
            }
            public BOOL IsRichText
            {
                get
                {
                    return oTBA.IsRichText;
                }
                set
                {
                    oTBA.IsRichText = value;
                }
            }
            /// <summary>
            /// Each get allocates a new HGlobal block holding a copy of the record, and the caller
            /// frees it with FreeHGlobal. The copy shares m_Text rather than duplicating the text.
            /// Set replaces the whole record, m_Text included, with the one at the given address,
            /// so afterwards this object refers to that text buffer.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextBlockAttributes)));
                    Marshal.StructureToPtr(oTBA, oAttr, true);
                    return oAttr;
                }
                set
                {
                    oTBA = (PTextBlockAttributes)Marshal.PtrToStructure(value, typeof(PTextBlockAttributes));
                }
            }

        }

        /// <summary>
        /// Outer record for text objects: the address of a separate text block plus the variable
        /// flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PTextAttributes
        {
            public IntPtr TextInfo;
            public BOOL bVariable;
        }

        /// <summary>
        /// Couples a text block with the outer text record; UnmanagedPtr builds and reads both
        /// levels.
        /// </summary>
        public class TextAttributes
        {
            public TextBlockAttributes TBA = new TextBlockAttributes();

            public BOOL Variable
            {
                get { return oPT.bVariable; }
                set { oPT.bVariable = value; }
            }
            /// <summary>
            /// Get makes two HGlobal allocations: the text block from TBA.UnmanagedPtr, whose
            /// address goes into TextInfo, and the outer record that is returned. Set reads the
            /// outer record, then reads the text block at TextInfo into a new TextBlockAttributes,
            /// or falls back to defaults when TextInfo is zero.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PTextAttributes)));
                    oPT.TextInfo = TBA.UnmanagedPtr;
                    Marshal.StructureToPtr(oPT, oAttr, true);
                    return oAttr;
                }
                set
                {
                    oPT = (PTextAttributes)Marshal.PtrToStructure(value, typeof(PTextAttributes));
                    if (oPT.TextInfo != IntPtr.Zero)
                        TBA = (TextBlockAttributes)Marshal.PtrToStructure(oPT.TextInfo, typeof(TextBlockAttributes));
                    else
                        TBA = new TextBlockAttributes();
                }
            }

            private PTextAttributes oPT = new PTextAttributes();
        }

        /// <summary>
        /// Outer address record: the text block pointer followed by four 4-byte fields, packed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PAddressAttributes
        {
            public IntPtr TextInfo;
            public int BarcodePos;
            public BOOL NineDigitOnly;
            public BOOL FixedAddr;
            public BOOL Formatted;
        }

        /// <summary>
        /// Address object settings: a text block plus barcode placement and the address flags.
        /// </summary>
        public class AddressAttributes
        {
            /// <summary>
            /// NO_BARCODE is -1, so this enum is not zero-based; a freshly made record holds 0,
            /// which matches none of the named values.
            /// </summary>
            public enum BARCODE_POS
            {
                NO_BARCODE = -1,
                ABOVE = 1,
                BELOW = 2
            }

            public TextBlockAttributes TBA = new TextBlockAttributes();

            public BARCODE_POS BarcodePos
            {
                get { return (BARCODE_POS)oAA.BarcodePos; }
                set { oAA.BarcodePos = (int)value; }
            }
            public BOOL b9DigitOnly
            {
                get { return oAA.NineDigitOnly; }
                set { oAA.NineDigitOnly = value; }
            }

            /// <summary>
            /// Read-only; it changes only when UnmanagedPtr's setter loads a record, such as
            /// through GetAttributes.
            /// </summary>
            public BOOL bFormatted
            {
                get { return oAA.Formatted; }
            }

            /// <summary>
            /// Uses the same two-level build and read as TextAttributes, with PAddressAttributes as
            /// the outer record.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PAddressAttributes)));
                    oAA.TextInfo = TBA.UnmanagedPtr;
                    Marshal.StructureToPtr(oAA, oAttr, true);
                    return oAttr;
                }
                set
                {
                    oAA = (PAddressAttributes)Marshal.PtrToStructure(value, typeof(PAddressAttributes));
                    if (oAA.TextInfo != IntPtr.Zero)
                        TBA = (TextBlockAttributes)Marshal.PtrToStructure(oAA.TextInfo, typeof(TextBlockAttributes));
                    else
                        TBA = new TextBlockAttributes();
                }
            }

            private PAddressAttributes oAA = new PAddressAttributes();
        }

        /// <summary>
        /// Public packed struct marshalled directly with no wrapper. FileName is a 260-character
        /// inline field, and the three handle fields are passed through as raw pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GraphicAttributes
        {
            public int GraphicSource;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FileName;
            public IntPtr hPicture;
            public IntPtr Palette;
            public IntPtr Window;
            public int Border;
            public int BorderColor;
        }

        /// <summary>
        /// All text is inline (256 and 64 characters), so the record is self-contained; Link is the
        /// only pointer and is copied as is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PBarcodeAttributes
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Text;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Font;
            public int HRTextPos;
            public int BCType;
            public int BCRatio;
            public int Justify;
            public IntPtr Link;
        }
        /// <summary>
        /// Barcode settings stored in one self-contained record, so UnmanagedPtr needs a single
        /// allocation.
        /// </summary>
        public class BarcodeAttributes
        {

            public enum HRTEXTPOS
            {
                TEXT_NONE = 0,
                TEXT_ABOVE = 1,
                TEXT_BELOW = 2
            }
            public enum BCRATIO
            {
                SMALL = 0,
                MEDIUM = 1,
                LARGE = 2
            }
            public enum JUSTIFY
            {
                LEFT = 0,
                CENTER = 1,
                RIGHT = 2
            }
            /// <summary>
            /// Each of the 20 values is also the index of its display name in BARCODE_NAME.
            /// </summary>
            public enum BARCODE_TYPE
            {
                BARCODE_NAME_0 = 0,
                BARCODE_NAME_1 = 1,
                BARCODE_NAME_2 = 2,
                BARCODE_NAME_3 = 3,
                BARCODE_NAME_4 = 4,
                BARCODE_NAME_5 = 5,
                BARCODE_NAME_6 = 6,
                BARCODE_NAME_7 = 7,
                BARCODE_NAME_8 = 8,
                BARCODE_NAME_9 = 9,
                BARCODE_NAME_10 = 10,
                BARCODE_NAME_11 = 11,
                BARCODE_NAME_12 = 12,
                BARCODE_NAME_13 = 13,
                BARCODE_NAME_14 = 14,
                BARCODE_NAME_15 = 15,
                BARCODE_NAME_16 = 16,
                BARCODE_NAME_17 = 17,
                BARCODE_NAME_18 = 18,
                BARCODE_NAME_19 = 19
            }

            /// <summary>
            /// Display names kept parallel to BARCODE_TYPE; reordering either one breaks the
            /// pairing.
            /// </summary>
            public static string[] BARCODE_NAME =
                {
                "Code 39 (Code 3 of 9)",
                "Code 39 w/Mod 43 Checksum",
                "Code 128 Auto",
                "Code 128A",
                "Code 128B",
                "Code 128C",
                "Code 2 of 5",
                "UPC A",
                "UPC E",
                "EAN 8",
                "EAN 13",
                "Codabar",
                "POSTNET",
                "Code 39 Library Version L - R Checksum",
                "Code 39 Library Version R - L Checksum",
                "Codeabar Library Version L - R Checksum",
                "Codeabar Library Version R - L Checksum",
                "ITF-14",
                "EAN-128",
                "PLANET"
                };
            /// <summary>
            /// The 12 codes index the matching messages in BARCODE_ERR.
            /// </summary>
            public enum BARCODE_ERR_TYPE
            {
                BARCODE_ERR_TYPE_0 = 0,
                BARCODE_ERR_TYPE_1 = 1,
                BARCODE_ERR_TYPE_2 = 2,
                BARCODE_ERR_TYPE_3 = 3,
                BARCODE_ERR_TYPE_4 = 4,
                BARCODE_ERR_TYPE_5 = 5,
                BARCODE_ERR_TYPE_6 = 6,
                BARCODE_ERR_TYPE_7 = 7,
                BARCODE_ERR_TYPE_8 = 8,
                BARCODE_ERR_TYPE_9 = 9,
                BARCODE_ERR_TYPE_10 = 10,
                BARCODE_ERR_TYPE_11 = 11
            }

            /// <summary>
            /// Messages kept parallel to BARCODE_ERR_TYPE, one per code, in the same order.
            /// </summary>
            public static string[] BARCODE_ERR =
            { "No Error",
            "Invalid character in text",
            "Text too long for symbology",
            "Unsupported barcode type",
            "Bar code must contain digits only",
            "Bar code requires an even number of characters",
            "Bar code can not encode characters < ASCII space",
            "No lower case charactersd allowed",
            "Bar code can not encode characters > 0x80",
            "First/Last characters not valid eor symbology",
            "Text must be 5, 9, or 11 characters long",
            "Library bar codes must be 12 or 13 characters"
            };

            /// <summary>
            /// Stored inline, so only text that fits the 256-character field reaches the native
            /// side.
            /// </summary>
            public string Text
            {
                get { return oBCA.Text; }
                set { oBCA.Text = value; }
            }
            public string Font
            {
                get { return oBCA.Font; }
                set { oBCA.Font = value; }
            }
            public HRTEXTPOS HRTextPos
            {
                get { return (HRTEXTPOS)oBCA.HRTextPos; }
                set { oBCA.HRTextPos = (int)value; }
            }
            public BCRATIO BCRatio
            {
                get { return (BCRATIO)oBCA.BCRatio; }
                set { oBCA.BCRatio = (int)value; }
            }
            public JUSTIFY Justify
            {
                get { return (JUSTIFY)oBCA.Justify; }
                set { oBCA.Justify = (int)value; }
            }
            public BARCODE_TYPE BCType
            {
                get { return (BARCODE_TYPE)oBCA.BCType; }
                set { oBCA.BCType = (int)value; }
            }

            /// <summary>
            /// One HGlobal block per get, freed by the caller; set overwrites every field from the
            /// given address.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PBarcodeAttributes)));
                    Marshal.StructureToPtr(oBCA, oAttr, true);
                    return oAttr;
                }
                set
                {
                    oBCA = (PBarcodeAttributes)Marshal.PtrToStructure(value, typeof(PBarcodeAttributes));
                }
            }

            private PBarcodeAttributes oBCA = new PBarcodeAttributes();
        }


        /// <summary>
        /// A class rather than a struct, but sequential and packed, so it marshals as four 4-byte
        /// fields, 16 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class RectAttributes
        {
            public BOOL bFilled;
            public BORDER Border;
            public uint BorderColor;
            public uint FillColor;
        }

        /// <summary>
        /// Public packed struct of four 4-byte fields; AddObject and SetAttributes marshal it
        /// directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LineAttributes
        {
            public int Length;
            public ORIENTATION Orient;
            public LINE_THICKNESS Thickness;
            public uint LineColor;

            public enum LINE_THICKNESS
            {
                NONE,
                THIN,
                MEDIUM_THIN,
                MEDIUM,
                MEDIUM_THICK,
                THICK
            }
        }

        /// <summary>
        /// Outer counter record: the text block pointer, two 32-character inline affixes, four ints
        /// and the leading-zero flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PCounterAttributes
        {
            public IntPtr TextInfo;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string PreText;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string PostText;
            [MarshalAs(UnmanagedType.I4)]
            public int Start;
            [MarshalAs(UnmanagedType.I4)]
            public int Current;
            [MarshalAs(UnmanagedType.I4)]
            public int Width;
            [MarshalAs(UnmanagedType.I4)]
            public int Increment;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL bLeadingZeros;

        }
        /// <summary>
        /// Counter settings: its own text block TA plus the counter fields, with the same two-level
        /// marshalling as TextAttributes.
        /// </summary>
        public class CounterAttributes
        {
            public TextBlockAttributes TA = new TextBlockAttributes();
            private PCounterAttributes oCA = new PCounterAttributes();

            public string PreText
            {
                get { return oCA.PreText; }
                set { oCA.PreText = value; }
            }

            public string PostText
            {
                get { return oCA.PostText; }
                set { oCA.PostText = value; }
            }

            public int Start
            {
                get { return oCA.Start; }
                set { oCA.Start = value; }
            }

            public int Current
            {
                get { return oCA.Current; }
                set { oCA.Current = value; }
            }

            public int Width
            {
                get { return oCA.Width; }
                set { oCA.Width = value; }
            }

            public int Increment
            {
                get { return oCA.Increment; }
                set { oCA.Increment = value; }
            }

            public BOOL bLeadingZeros
            {
                get { return oCA.bLeadingZeros; }
                set { oCA.bLeadingZeros = value; }
            }

            /// <summary>
            /// Get stores the address of a new text block in TextInfo before the outer copy is
            /// made. Set reads both levels back, and a zero TextInfo resets TA to defaults.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PCounterAttributes)));
                    oCA.TextInfo = TA.UnmanagedPtr;
                    Marshal.StructureToPtr(oCA, oAttr, true);
                    return oAttr;
                }
                set
                {
                    oCA = (PCounterAttributes)Marshal.PtrToStructure(value, typeof(PCounterAttributes));
                    if (oCA.TextInfo != IntPtr.Zero)
                        TA = (TextBlockAttributes)Marshal.PtrToStructure(oCA.TextInfo, typeof(TextBlockAttributes));
                    else
                        TA = new TextBlockAttributes();
                }
            }
        }

        /// <summary>
        /// Outer date-time record: the text block pointer, two 32-character affixes, the format
        /// code and two flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PDateTimeAttributes
        {
            public IntPtr TextInfo;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string PreText;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string PostText;
            public int DateFormat;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL bIncludeTime;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL b24Hour;
        }
        /// <summary>
        /// Date-time settings that keep their text block inside a TextAttributes, whose outer text
        /// record is not sent for this kind.
        /// </summary>
        public class DateTimeAttributes
        {
            /// <summary>
            /// Each of the 15 values is also the index of its sample rendering in strDTFORMAT.
            /// </summary>
            public enum DTFORMAT
            {
                FORMAT_0 = 0,
                FORMAT_1 = 1,
                FORMAT_2 = 2,
                FORMAT_3 = 3,
                FORMAT_4 = 4,
                FORMAT_5 = 5,
                FORMAT_6 = 6,
                FORMAT_7 = 7,
                FORMAT_8 = 8,
                FORMAT_9 = 9,
                FORMAT_10 = 10,
                FORMAT_11 = 11,
                FORMAT_12 = 12,
                FORMAT_13 = 13,
                FORMAT_14 = 14
            }
            /// <summary>
            /// Sample renderings kept parallel to DTFORMAT, with index 0 for the blank format.
            /// </summary>
            public static string[] strDTFORMAT = { "Blank", "Friday, February 6, 1998", "Friday, 6 February, 1998",
                                          "February 6, 1998", "6 February, 1998", "2/6/1998", "6/2/1998", "2/6/98",
                                          "6/2/98", "2.6.98", "6.2.98", "1998-02-06", "1998-06-02", "6-Feb-98", "Feb 6, 1998"};

            /// <summary>
            /// Date-time text settings are kept as a full TextAttributes; the record points at its
            /// text block, TA.TBA.
            /// </summary>
            public TextAttributes TA = new TextAttributes();
            private PDateTimeAttributes oDT = new PDateTimeAttributes();

            public string PreText
            {
                get { return oDT.PreText; }
                set { oDT.PreText = value; }
            }
            public string PostText
            {
                get { return oDT.PostText; }
                set { oDT.PostText = value; }
            }
            public DTFORMAT DateFormat
            {
                get
                {
                    return (DTFORMAT)oDT.DateFormat;
                }
                set
                {
                    oDT.DateFormat = (int)value;
                }
            }
            public BOOL bIncludeTime
            {
                get { return oDT.bIncludeTime; }
                set { oDT.bIncludeTime = value; }
            }
            public BOOL b24Hour
            {
                get { return oDT.b24Hour; }
                set { oDT.b24Hour = value; }
            }
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr pData = IntPtr.Zero;
                    // The nested text block is built before the outer block is allocated, so
                    // TextInfo already holds its address when the copy is made.
                    oDT.TextInfo = TA.TBA.UnmanagedPtr;
                    pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PDateTimeAttributes)));
                    Marshal.StructureToPtr(oDT, pData, true);

                    return pData;
                }
                set
                {
                    // The date record is read back, and with it the text block it points at.
                    oDT = (PDateTimeAttributes)Marshal.PtrToStructure(value, typeof(PDateTimeAttributes));
                    // When TextInfo is zero, TA.TBA is left as it was rather than reset, unlike
                    // the address and counter setters.
                    if (oDT.TextInfo != IntPtr.Zero)
                        TA.TBA = (TextBlockAttributes)Marshal.PtrToStructure(oDT.TextInfo, typeof(TextBlockAttributes));
                }
            }
        }

        /// <summary>
        /// With Pack = 1 the one-byte DisplayMode is followed directly by TextColor, with no
        /// padding, so this layout must match the native one byte for byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PCircularTextAttributes
        {
            public IntPtr PText;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Font;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL bMirrored;
            [MarshalAs(UnmanagedType.I1)]
            public byte DisplayMode;
            [MarshalAs(UnmanagedType.I4)]
            public int TextColor;
            [MarshalAs(UnmanagedType.I4)]
            public int BackgroundColor;
            [MarshalAs(UnmanagedType.I4)]
            public BOOL CenteredOnLabel;
        }

        /// <summary>
        /// Circular text settings. The object owns the HGlobal text buffer behind PText and frees
        /// it when text is replaced, when a record is loaded, or in its finalizer.
        /// </summary>
        public class CircularTextAttributes
        {
            /// <summary>
            /// Backed by byte so it fits the one-byte DisplayMode field without conversion.
            /// </summary>
            public enum DISPLAY_MODE : byte
            {
                TOP_OF_CIRCLE = 0,
                BOTTOM_OF_CIRCLE = 1,
                TOP_OF_ARC = 2,
                BOTTOM_OF_ARC = 3
            }

            private PCircularTextAttributes oCTA = new PCircularTextAttributes();

            /// <summary>
            /// Only the font gets a default; PText stays zero until Text is set, and the colours
            /// and flags start at 0.
            /// </summary>
            public CircularTextAttributes()
            {
                oCTA.Font = System.String.Format("{0}, {1}, {2}", "Verdana", 10, "Regular");
            }
            /// <summary>
            /// Works like the text block's Text: get returns null while no text is set, and set
            /// frees any previous buffer before storing a new ANSI copy.
            /// </summary>
            public string Text
            {
                get { return Marshal.PtrToStringAnsi(oCTA.PText); }
                set
                {
                    if (oCTA.PText != IntPtr.Zero)
                        Marshal.FreeHGlobal(oCTA.PText);
                    oCTA.PText = Marshal.StringToHGlobalAnsi(value);
                }
            }
            ~CircularTextAttributes()
            {
                if (oCTA.PText != IntPtr.Zero)
                    Marshal.FreeHGlobal(oCTA.PText);
            }
            public string Font
            {
                get { return oCTA.Font; }
                set { oCTA.Font = value; }
            }
            public BOOL bMirrored
            {
                get
                {
                    return oCTA.bMirrored;
                }
                set
                {
                    oCTA.bMirrored = value;
                }
            }
            public DISPLAY_MODE DisplayMode
            {
                get
                {
                    return (DISPLAY_MODE)oCTA.DisplayMode;
                }
                set
                {
                    oCTA.DisplayMode = (byte)value;
                }
            }
            public int TextColor
            {
                get { return oCTA.TextColor; }
                set { oCTA.TextColor = value; }
            }
            public int BackgroundColor
            {
                get { return oCTA.BackgroundColor; }
                set { oCTA.BackgroundColor = value; }
            }
            public BOOL bCenteredOnLabel
            {
                get { return oCTA.CenteredOnLabel; }
                set { oCTA.CenteredOnLabel = value; }
            }
            /// <summary>
            /// Each get returns a new HGlobal copy that shares PText with this object, so this
            /// object must stay alive until the native call is done.
            /// </summary>
            public IntPtr UnmanagedPtr
            {
                get
                {
                    IntPtr oAttr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PCircularTextAttributes)));
                    Marshal.StructureToPtr(oCTA, oAttr, true);
                    return oAttr;
                }
                // Frees the current text buffer before adopting the record at value, including its
                // PText, so this object then owns the text buffer from that record.
                set
                {
                    if (oCTA.PText != IntPtr.Zero)
                        Marshal.FreeHGlobal(oCTA.PText);
                    oCTA = (PCircularTextAttributes)Marshal.PtrToStructure(value, typeof(PCircularTextAttributes));
                }
            }
        }
    }
}
