namespace PriviDor {
using System;
using System.Runtime.InteropServices;

/* 
 *@brief This class represents the Universal Record (UR) which is a format flat file load and unload
 * (FFLUL) file.
 * 
 * An FFLUL file contains instructions and data that are used to fill a
 * formula book with the colors formulas and related data.
 * 
 * A UR is made up of two different formats, a header and a data record.
 * the header is represented by a set of columns ( see many below )
 * while the data record is a array class member of the CUniversalRecord class.
 * 
 * @code
 * // create a new FL universal record 
 * // get the selected FB grid record 
 * 
 * CUniversalRecord uRecord=new CUniversalRecord();
 * 
 * // clear the UR 
 * uRecord.ClearAll();
 * // setting the UR header values 
 * uRecord.SetMajorTitle( strName + "," + strSizeMinorTitle + " OZ    " + strType + " " + strPgm );
 * uRecord.SetMajorPrefix( "6000115" );
 * uRecord.SetMajorSuffix( "ZZ" );
 * uRecord.SetMajorUnit(SizeMajorUnit);
 * uRecord.SetMinorTitle("STOCK");
 * uRecord.SetMinorPrefix("00");
 * uRecord.SetMinorUnit( SizeMinorUnit );
 * uRecord.SetSubMinorPrefix("10000");
 * uRecord.SetSubMinorTitle("BASE PART A");
 * uRecord.SetSubMinorUnit(i);
 * uRecord.SetSubSubMinorUnit(iSubSubMinor);
 * uRecord.SetSubSubMinorTitle("SEALER/HIDE BASE");
 * uRecord.SetDateCreated( FormulatedDate );
 * uRecord.SetTerminationString("CP000115ZZ  MA000000  CM                                 000001000   X000010002   X0003    X0004    X0005    X0006    X0007    X0008    X0009    X0010    5       X1      QUA-NTLTOR25      BASE PART A                       SEALER/HIDE BASE                  RY%050  X3      RZ850MF-0DF65552  LVOCM-4.5         RX20802-TINT      000001030004545000505TAC00048132000000080243000002300000000800" );
 * 
 * m_pdbAPI->m_systemData.GetColorantNames(vec);
 * 
 * // now the FB colorants are scaled by the size 
 * // also the L-AB values are added as formula baggage 
 * UpdateURQuantityColors( pFDATA, bOZMeasure, dArea,vec,&uRecord ,LAB);
 * m_pdbAPI->m_formBook.AddFormulaUL(&uRecord,m_pdbAPI->GetConnectionPath().c_str());
 * @endcode
 */
public class CUniversalRecord : IDisposable {
  /// <summary>
  /// Handle to the native record that every call below passes through. It becomes IntPtr.Zero once
  /// Dispose has run, so any call made after disposal reaches the native side with a zero pointer.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True only when this wrapper created the native record, so that Dispose frees it exactly once.
  /// Wrappers built over a borrowed pointer leave ownership with the native side.
  /// </summary>
  protected bool swigCMemOwn;
  internal CUniversalRecord(IntPtr cPtr, bool cMemoryOwn) {
    // Ownership is recorded before the handle is wrapped. Dispose reads both, and the HandleRef
    // keeps this object alive while a native call that receives it is in progress.
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle rather than throwing, so a null argument reaches native
  /// code as a null pointer.
  /// </summary>
  internal static HandleRef getCPtr(CUniversalRecord obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer only covers records that were never disposed. It runs the same Dispose path, and
  /// native memory is freed only if this wrapper owns it.
  /// </summary>
  ~CUniversalRecord() {
    Dispose();
  }

  /// <summary>
  /// Dispose can be called more than once, from user code and from the finalizer. The lock and the
  /// zero-handle check together ensure the native delete happens at most once.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the native delete is called, so a re-entrant or repeated
          // Dispose cannot free the same record twice.
          swigCMemOwn = false;
          PriviDorPINVOKE.delete_CUniversalRecord(swigCPtr);
        }
        // The handle is reset even when the record is not owned, so this wrapper stops pointing at
        // memory it may no longer be able to rely on.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Once disposal has happened the finalizer has nothing left to do, so it is suppressed
      // whether or not this object owned the native record.
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// A record created from managed code always owns its native object and must be disposed to
  /// release it.
  /// </summary>
  public CUniversalRecord() : this(PriviDorPINVOKE.new_CUniversalRecord(), true) {
  }

/** 
 * @brief Clears the header and record strucutures 
 */  public void ClearAll()
 {
     // Resets the header and the data record together. Calling this before filling in a reused
     // record prevents stale fields and quantities from an earlier formula being written out.
     PriviDorPINVOKE.CUniversalRecord_ClearAll(swigCPtr);
  }

/** 
 * @brief Clears the header structure 
 */  public void ClearHeaderRecord()
 {
     PriviDorPINVOKE.CUniversalRecord_ClearHeaderRecord(swigCPtr);
  }

/** 
 * @brief Clears the data structure(s)
 */  public void ClearDataRecord()
 {
     PriviDorPINVOKE.CUniversalRecord_ClearDataRecord(swigCPtr);
  }

/** 
 * @brief Sets the formulabook name in the UR header
 *
 * @param [in] strFormulaBookName
 */  public void SetFormulaBookName(string strFormulaBookName)
 {
     PriviDorPINVOKE.CUniversalRecord_SetFormulaBookName(swigCPtr, strFormulaBookName);
    // String setters check for an exception raised on the native side during string marshalling
    // and rethrow it here. The numeric setters have no such check.
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formulabook name from the UR header
 *  @return the formulabook name
 */  public string GetFormulaBookName() {
    return PriviDorPINVOKE.CUniversalRecord_GetFormulaBookName(swigCPtr);
}

/** 
 * @brief Sets the formula date name in the UR header
 *
 * @param [in] strDateCreated
 */  public void SetDateCreated(string strDateCreated)
 {
     PriviDorPINVOKE.CUniversalRecord_SetDateCreated(swigCPtr, strDateCreated);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula created date name from the UR header
 *  @return the formula created date name
 */  public string GetDateCreated() {
    return PriviDorPINVOKE.CUniversalRecord_GetDateCreated(swigCPtr);
}

/** 
 * @brief Sets the formula major title  in the UR header
 *
 * @details This file is used to set the field "Color Major Title" 
 *          major title is typically the "product family name" of the formula
 * @param [in] strMajorTitle
 */  public void SetMajorTitle(string strMajorTitle)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMajorTitle(swigCPtr, strMajorTitle);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula major title  from the UR header
 *  @return the major title 
 *  @see SetMajorTitle
 */  public string GetMajorTitle() {
    return PriviDorPINVOKE.CUniversalRecord_GetMajorTitle(swigCPtr);
}

/** 
 * @brief Sets the formula major unit size  in the UR header
 *
 * @details This file is used to set the field "Color Major Unit" 
 *          major unit size is typically 100 % for a gallon unit
 *          or 25 % for a quart unit 
 * @param [in] fMajorUnit
 */  public void SetMajorUnit(float fMajorUnit)
 {
     // The major unit is a float, unlike the other unit fields, so fractional percentages such as
     // 25 for a quart can be kept.
     PriviDorPINVOKE.CUniversalRecord_SetMajorUnit(swigCPtr, fMajorUnit);
  }

/** 
 *  @brief Gets the formula major unit  from the UR header
 *  @return the major unit 
 *  @see SetMajorUnit
 */  public float GetMajorUnit() {
    return PriviDorPINVOKE.CUniversalRecord_GetMajorUnit(swigCPtr);
}

/** 
 * @brief Sets the formula major prefix  in the UR header
 *
 * @param [in] strMajorPrefix
 */  public void SetMajorPrefix(string strMajorPrefix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMajorPrefix(swigCPtr, strMajorPrefix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula major prefix  from the UR header
 *  @return the major prefix 
 *  @see SetMajorPrefix
 */  public string GetMajorPrefix() {
    return PriviDorPINVOKE.CUniversalRecord_GetMajorPrefix(swigCPtr);
}

/** 
 * @brief Sets the formula major suffix  in the UR header
 *
 * @param [in] strMajorSuffix
 */  public void SetMajorSuffix(string strMajorSuffix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMajorSuffix(swigCPtr, strMajorSuffix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula major suffix  from the UR header
 *  @return the major suffix 
 *  @see SetMajorSuffix
 */  public string GetMajorSuffix() {
    return PriviDorPINVOKE.CUniversalRecord_GetMajorSuffix(swigCPtr);
}

/** 
 * @brief Sets the formula Minor title  in the UR header
 *
 * @details This file is used to set the field "Color Minor Title" 
 *          Minor title is typically the "size name" of the formula
 *          dry paint size 
 * @param [in] strMinorTitle
 */  public void SetMinorTitle(string strMinorTitle)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMinorTitle(swigCPtr, strMinorTitle);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula Minor title  from the UR header
 *  @return the Minor title 
 *  @see SetMinorTitle
 */  public string GetMinorTitle() {
    return PriviDorPINVOKE.CUniversalRecord_GetMinorTitle(swigCPtr);
}

/** 
 * @brief Sets the formula Minor unit size  in the UR header
 *
 * @details This file is used to set the field "Color Minor Unit" 
 *          Minor unit size is the dry paint amount typically in one gallon units 
 *          if the format is either, outside/inside quarts is formulated 
 *          in the row setting the value is 128 oz
 * @param [in] iMinorUnit
 */  public void SetMinorUnit(int iMinorUnit)
 {
     // The minor unit is an integer amount. Using the documented case, a value of 128 stands for
     // one gallon measured in ounces.
     PriviDorPINVOKE.CUniversalRecord_SetMinorUnit(swigCPtr, iMinorUnit);
  }

/** 
 *  @brief Gets the formula Minor unit  from the UR header
 *  @return the Minor unit 
 *  @see SetMinorUnit
 */  public int GetMinorUnit() {
    return PriviDorPINVOKE.CUniversalRecord_GetMinorUnit(swigCPtr);
}

/** 
 * @brief Sets the formula Minor prefix  in the UR header
 *
 * @param [in] strMinorPrefix
 */  public void SetMinorPrefix(string strMinorPrefix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMinorPrefix(swigCPtr, strMinorPrefix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula Minor prefix  from the UR header
 *  @return the Minor prefix 
 *  @see SetMinorPrefix
 */  public string GetMinorPrefix() {
    return PriviDorPINVOKE.CUniversalRecord_GetMinorPrefix(swigCPtr);
}

/** 
 * @brief Sets the formula Minor suffix  in the UR header
 *
 * @param [in] strMinorSuffix
 */  public void SetMinorSuffix(string strMinorSuffix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetMinorSuffix(swigCPtr, strMinorSuffix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula Minor suffix  from the UR header
 *  @return the Minor suffix 
 *  @see SetMinorSuffix
 */  public string GetMinorSuffix() {
    return PriviDorPINVOKE.CUniversalRecord_GetMinorSuffix(swigCPtr);
}

/** 
 * @brief Sets the formula SubMinor title  in the UR header
 *
 * @param [in] strSubMinorTitle
 */  public void SetSubMinorTitle(string strSubMinorTitle)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubMinorTitle(swigCPtr, strSubMinorTitle);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubMinor title  from the UR header
 *  @return the SubMinor title 
 *  @see SetSubMinorTitle
 */  public string GetSubMinorTitle() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubMinorTitle(swigCPtr);
}

/** 
 * @brief Sets the formula SubMinor unit size  in the UR header
 *
 * @param [in] iSubMinorUnit
 */  public void SetSubMinorUnit(int iSubMinorUnit)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubMinorUnit(swigCPtr, iSubMinorUnit);
  }

/** 
 *  @brief Gets the formula SubMinor unit  from the UR header
 *  @return the SubMinor unit 
 *  @see SetSubMinorUnit
 */  public int GetSubMinorUnit() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubMinorUnit(swigCPtr);
}

/** 
 * @brief Sets the formula SubMinor prefix  in the UR header
 *
 * @param [in] strSubMinorPrefix
 */  public void SetSubMinorPrefix(string strSubMinorPrefix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubMinorPrefix(swigCPtr, strSubMinorPrefix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubMinor prefix  from the UR header
 *  @return the SubMinor prefix 
 *  @see SetSubMinorPrefix
 */  public string GetSubMinorPrefix() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubMinorPrefix(swigCPtr);
}

/** 
 * @brief Sets the formula SubMinor suffix  in the UR header
 *
 * @param [in] strSubMinorSuffix
 */  public void SetSubMinorSuffix(string strSubMinorSuffix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubMinorSuffix(swigCPtr, strSubMinorSuffix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubMinor suffix  from the UR header
 *  @return the SubMinor suffix 
 *  @see SetSubMinorSuffix
 */  public string GetSubMinorSuffix() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubMinorSuffix(swigCPtr);
}

/** 
 * @brief Sets the formula SubSubMinor title  in the UR header
 *
 * @param [in] strSubSubMinorTitle
 */  public void SetSubSubMinorTitle(string strSubSubMinorTitle)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubSubMinorTitle(swigCPtr, strSubSubMinorTitle);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubSubMinor title  from the UR header
 *  @return the SubSubMinor title chosen per FFLUL instructions
 *  @see SetSubSubMinorTitle
 *
 *  @details FFLUL defines the "Tint" SubSubMinor title. Whether
 *  constituent, colorant, SKU, base, etc, the "Tint" SubSubMinor
 *  title is defined by the user. See user computer configuration.
 */  public string GetSubSubMinorTitle() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubSubMinorTitle(swigCPtr);
}

/** 
 * @brief Sets the formula SubSubMinor unit size  in the UR header
 *
 * @param [in] iSubSubMinorUnit
 */  public void SetSubSubMinorUnit(int iSubSubMinorUnit)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubSubMinorUnit(swigCPtr, iSubSubMinorUnit);
  }

/** 
 *  @brief Gets the formula SubSubMinor unit  from the UR header
 *  @return the SubSubMinor unit 
 *  @see SetSubSubMinorUnit
 */  public int GetSubSubMinorUnit() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubSubMinorUnit(swigCPtr);
}

/** 
 * @brief Sets the formula SubSubMinor prefix  in the UR header
 *
 * @param [in] strSubSubMinorPrefix
 */  public void SetSubSubMinorPrefix(string strSubSubMinorPrefix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubSubMinorPrefix(swigCPtr, strSubSubMinorPrefix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubSubMinor prefix  from the UR header
 *  @return the SubSubMinor prefix 
 *  @see SetSubSubMinorPrefix
 */  public string GetSubSubMinorPrefix() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubSubMinorPrefix(swigCPtr);
}

/** 
 * @brief Sets the formula SubSubMinor suffix  in the UR header
 *
 * @param [in] strSubSubMinorSuffix
 */  public void SetSubSubMinorSuffix(string strSubSubMinorSuffix)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubSubMinorSuffix(swigCPtr, strSubSubMinorSuffix);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula SubSubMinor suffix  from the UR header
 *  @return the SubSubMinor suffix 
 *  @see SetSubSubMinorSuffix
 */  public string GetSubSubMinorSuffix() {
    return PriviDorPINVOKE.CUniversalRecord_GetSubSubMinorSuffix(swigCPtr);
}

/** 
 * @brief Sets the formula termination string  in the UR header
 *
 * @details This file is used to set the field "Color Termination String" 
 * @param [in] strTerminationString
 */  public void SetTerminationString(string strTerminationString)
 {
     PriviDorPINVOKE.CUniversalRecord_SetTerminationString(swigCPtr, strTerminationString);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula termination string  from the UR header
 *  @return the termination string 
 *  @see SetTerminationString
 */  public string GetTerminationString() {
    return PriviDorPINVOKE.CUniversalRecord_GetTerminationString(swigCPtr);
}

/** 
 *  @brief Gets the integer configuration value in a UR header
 *  @return the configuration value
 */  public int GetConfigSpare() {
    // This is read as a whole integer. Compare it with the cansize flag below, which returns a
    // single boolean.
    return PriviDorPINVOKE.CUniversalRecord_GetConfigSpare(swigCPtr);
}

/** 
 * @brief Sets the configuration value an integer in the UR header
 *
 * @param iConfigSpare the configuration value
 */  public void SetConfigSpare(int iConfigSpare)
 {
     PriviDorPINVOKE.CUniversalRecord_SetConfigSpare(swigCPtr, iConfigSpare);
  }

/** 
 *  @brief Gets the integer cansizes distinctive flag from a UR header
 *  @return the configuration value, if the bit is set for IO
*/  public bool GetUsesDistinctCansizes() {
    // Returns a bool, so callers see only whether the distinct-cansize setting is on, not the rest
    // of the integer it is stored in.
    return PriviDorPINVOKE.CUniversalRecord_GetUsesDistinctCansizes(swigCPtr);
}

/** 
 * @brief Sets the integer cansizes distinctive flag in a UR header
 *
 * @param bUsesDistinctCansizes the configuration value
 */  public void SetUsesDistinctCansizes(bool bUsesDistinctCansizes)
 {
     PriviDorPINVOKE.CUniversalRecord_SetUsesDistinctCansizes(swigCPtr, bUsesDistinctCansizes);
  }

/** 
 * @brief Sets the formula color name  in the UR header
 *
 * @details This file is used to set the field "Color Color Name" 
 * @param [in] strColorName
 */  public void SetColorName(string strColorName)
 {
     PriviDorPINVOKE.CUniversalRecord_SetColorName(swigCPtr, strColorName);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula color name  from the UR header
 *  @return the color name 
 *  @see SetColorName
 */  public string GetColorName() {
    return PriviDorPINVOKE.CUniversalRecord_GetColorName(swigCPtr);
}

/** 
 * @brief Sets the formula color number  in the UR header
 *
 * @details This file is used to set the field "Color Color Number" 
 * @param [in] strColorNumber
 */  public void SetColorNumber(string strColorNumber)
 {
     PriviDorPINVOKE.CUniversalRecord_SetColorNumber(swigCPtr, strColorNumber);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula color number  from the UR header
 *  @return the color number 
 *  @see SetColorNumber
 */  public string GetColorNumber() {
    return PriviDorPINVOKE.CUniversalRecord_GetColorNumber(swigCPtr);
}

/** 
 * @brief Sets the paint "use" type  in the UR header
 *
 * @details This file is used to set the field "Color Use" 
 *          and is not used currently
 * @param [in] strUse
 */  public void SetUse(string strUse)
 {
     PriviDorPINVOKE.CUniversalRecord_SetUse(swigCPtr, strUse);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula paint "use" type  from the UR header
 *  @return the paint "use" type  
 *  @see SetUse
 */  public string GetUse() {
    return PriviDorPINVOKE.CUniversalRecord_GetUse(swigCPtr);
}

/** 
 * @brief Sets the formula paint "Type" type  in the UR header
 *
 * @details This file is used to set the field "Color Type" 
 *          and is not used currently.
 * @param [in] strType
 */  public void SetType(string strType)
 {
     PriviDorPINVOKE.CUniversalRecord_SetType(swigCPtr, strType);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula paint "Type" type  from the UR header
 *  @return the paint "Type" type  
 *  @see SetType
 */  public string GetType() {
    return PriviDorPINVOKE.CUniversalRecord_GetType(swigCPtr);
}

/** 
 * @brief Sets the paint "Sheen" from  in the UR header
 *
 * @details This file is used to set the field "Color Sheen" 
 *          and is not used currently if the formula book is "flat"
 *          FFLUL files
 * @param [in] strSheen
 */  public void SetSheen(string strSheen)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSheen(swigCPtr, strSheen);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula paint sheen  from the UR header
 *  @return the paint "sheen" type  
 *  @see SetSheen
 */  public string GetSheen() {
    return PriviDorPINVOKE.CUniversalRecord_GetSheen(swigCPtr);
}

/** 
 * @brief Sets the formula Formula Quality  in the UR header
 *
 * @details This file is used to set the field "Formula Quality" 
 *          and is not used currently
 * @param [in] strQuality
 */  public void SetQuality(string strQuality)
 {
     PriviDorPINVOKE.CUniversalRecord_SetQuality(swigCPtr, strQuality);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula Formula Quality  from the UR header
 *  @return the Formula Quality 
 *  @see SetQuality
 */  public string GetQuality() {
    return PriviDorPINVOKE.CUniversalRecord_GetQuality(swigCPtr);
}

/** 
 * @brief Sets the paint container integer in the UR header
 *
 * @details This file is used to set the field "Color Can Size"     
 * @param [in] iCanSize
 */  public void SetCanSize(int iCanSize)
 {
     PriviDorPINVOKE.CUniversalRecord_SetCanSize(swigCPtr, iCanSize);
  }

/** 
 *  @brief Gets the formula paint container value  from the UR header
 *  @return the container or can size   
 *  @see SetCanSize
 */  public int GetCanSize() {
    return PriviDorPINVOKE.CUniversalRecord_GetCanSize(swigCPtr);
}

/** 
 * @brief Sets the formula container availability  flag in the UR header
 *
 * @details This file is used to set the field "Color Avail..." for
 *          a given container or can size
 * @param [in] iIndex
 * @param [in] bValue
 */  public void SetCanAvailability(int iIndex, bool bValue)
 {
     // The index selects which can size the availability flag applies to. No range check is made
     // in managed code, so the index must be valid for the native table.
     PriviDorPINVOKE.CUniversalRecord_SetCanAvailability(swigCPtr, iIndex, bValue);
  }

/** 
 *  @brief Gets whether the container/can size from the UR header
 *  @return if the can is available.   
 *  @see SetCanAvailability
 */  public bool GetCanAvailability(int iIndex) {
    // Same index rule as SetCanAvailability: the index is passed to native code unchecked.
    return PriviDorPINVOKE.CUniversalRecord_GetCanAvailability(swigCPtr, iIndex);
}

/** 
 * @brief Sets the formula base name  in the UR header
 *
 * @details This file is used to set the field "Color Base Name" 
 * @param [in] strBaseName
 */  public void SetBaseName(string strBaseName)
 {
     PriviDorPINVOKE.CUniversalRecord_SetBaseName(swigCPtr, strBaseName);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula base name  from the UR header
 *  @return the base name 
 *  @see SetBaseName
 */  public string GetBaseName() {
    return PriviDorPINVOKE.CUniversalRecord_GetBaseName(swigCPtr);
}

/** 
 * @brief Sets the formula "Color Barcode"  in the UR header
 *
 * @details This file is used to set the field "Color Color Barcode" 
 *          and is not used currently
 * @param [in] strColorBarcode
 */  public void SetColorBarcode(string strColorBarcode)
 {
     PriviDorPINVOKE.CUniversalRecord_SetColorBarcode(swigCPtr, strColorBarcode);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the colorant barcode or UPC 
 *  @return the color bar code 
 *  @see SetColorBarcode
 */  public string GetColorBarcode() {
    return PriviDorPINVOKE.CUniversalRecord_GetColorBarcode(swigCPtr);
}

/** 
 * @brief Sets the formula colorant label  in the UR header
 *
 * @details This file is used to set the field "Colorant Color Name" 
 *          for colorants U1-U12, dye turbocolor labels
 * @param iIndex the master colorant index ( 0 - 29)
 * @param strColorantName
 */  public void SetColorantName(int iIndex, string strColorantName)
 {
     // The index is forwarded without any check and is documented as 0 to 29. Values outside that
     // range are left to the native side to handle.
     PriviDorPINVOKE.CUniversalRecord_SetColorantName(swigCPtr, iIndex, strColorantName);
    if (PriviDorPINVOKE.SWIGPendingException.Pending) throw PriviDorPINVOKE.SWIGPendingException.Retrieve();
  }

/** 
 *  @brief Gets the formula paint colorant name from the UR header
 *  @return colorant name 
 *  @see SetColorantName
 */  public string GetColorantName(int iIndex) {
    return PriviDorPINVOKE.CUniversalRecord_GetColorantName(swigCPtr, iIndex);
}

/** 
 * @brief Sets the formula Major Quantity  in the UR header
 *
 * @see SetMajorPrefix
 * @details This file is used to set the field "Color MajorQty" 
 * @param iIndex the master colorant index ( 0 - 29)
 * @param iMajorQuantity quantity of can or drum size
 */  public void SetMajorQuantity(int iIndex, int iMajorQuantity)
 {
     // Quantities are stored per colorant index, 0 to 29, one slot for each master colorant, and
     // each of the four levels has its own slot. Setting one level does not change the others.
     PriviDorPINVOKE.CUniversalRecord_SetMajorQuantity(swigCPtr, iIndex, iMajorQuantity);
  }

/** 
 * @brief Sets the formula Major Quantity  += 1 in the UR header
 *
 * @param iIndex the master colorant index ( 0 - 29)
 */  public void IncrementMajorQuantity(int iIndex)
 {
     // This adds 1 to the stored major quantity for that colorant. Calling it n times adds n, so
     // starting from 0 and calling it 3 times gives 3.
     PriviDorPINVOKE.CUniversalRecord_IncrementMajorQuantity(swigCPtr, iIndex);
  }

/** 
 * @brief Gets the formula Major Quantity  in the UR header
 *
 * @see SetCanSize
 * @see SetMajorPrefix 
 * @param iIndex the master colorant index ( 0 - 29)
 * @return the major quantity 
 */  public int GetMajorQuantity(int iIndex) {
    return PriviDorPINVOKE.CUniversalRecord_GetMajorQuantity(swigCPtr, iIndex);
}

/** 
 * @brief Sets the formula Minor Quantity  in the UR header
 *
 * @see SetMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @param iMinorQuantity the dry volumetric flow rate of the colorant 
 */  public void SetMinorQuantity(int iIndex, int iMinorQuantity)
 {
     // Minor quantities use the same colorant index range as major quantities and are stored
     // separately from them.
     PriviDorPINVOKE.CUniversalRecord_SetMinorQuantity(swigCPtr, iIndex, iMinorQuantity);
  }

/** 
 * @brief Sets the formula Minor Quantity  += 1 in the UR header
 *
 * @param iIndex the master colorant index ( 0 - 29)
 */  public void IncrementMinorQuantity(int iIndex)
 {
     // Adds 1 only to the minor slot for the given colorant. The major, subminor and subsubminor
     // counts are left as they are.
     PriviDorPINVOKE.CUniversalRecord_IncrementMinorQuantity(swigCPtr, iIndex);
  }

/** 
 * @brief Gets the formula Minor Quantity  in the UR header
 *
 * @see SetMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @return the minor quantity 
 */  public int GetMinorQuantity(int iIndex) {
    return PriviDorPINVOKE.CUniversalRecord_GetMinorQuantity(swigCPtr, iIndex);
}

/** 
 * @brief Sets the formula SubMinor Quantity  in the UR header for a colorant
 *
 * @see SetSubMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @param iSubMinorQuantity the dry volumetric flow rate of the colorant 
 */  public void SetSubMinorQuantity(int iIndex, int iSubMinorQuantity)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubMinorQuantity(swigCPtr, iIndex, iSubMinorQuantity);
  }

/** 
 * @brief Increment SubMinor Quantity  += 1 in the UR header for a colorant
 *
 * @param iIndex the master colorant index ( 0 - 29)
 */  public void IncrementSubMinorQuantity(int iIndex)
 {
     // Adds 1 only to the subminor slot for the given colorant.
     PriviDorPINVOKE.CUniversalRecord_IncrementSubMinorQuantity(swigCPtr, iIndex);
  }

/** 
 * @brief Gets the formula SubMinor Quantity  in the UR header
 *
 * @see SetSubMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @return the subminor quantity 
 */  public int GetSubMinorQuantity(int iIndex) {
    return PriviDorPINVOKE.CUniversalRecord_GetSubMinorQuantity(swigCPtr, iIndex);
}

/** 
 * @brief Sets the formula SubSubMinor Quantity  in the UR header for a colorant
 *
 * @see SetSubSubMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @param iSubSubMinorQuantity the dry volumetric flow rate of the colorant 
 */  public void SetSubSubMinorQuantity(int iIndex, int iSubSubMinorQuantity)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSubSubMinorQuantity(swigCPtr, iIndex, iSubSubMinorQuantity);
  }

/** 
 * @brief Increment SubSubMinor Quantity  += 1 in the UR header for a colorant
 *
 * @param iIndex the master colorant index ( 0 - 29)
 */  public void IncrementSubSubMinorQuantity(int iIndex)
 {
     // Adds 1 only to the subsubminor slot for the given colorant.
     PriviDorPINVOKE.CUniversalRecord_IncrementSubSubMinorQuantity(swigCPtr, iIndex);
  }

/** 
 * @brief Gets the formula SubSubMinor Quantity  in the UR header
 *
 * @see SetSubSubMinorPrefix
 * @param iIndex the master colorant index ( 0 - 29)
 * @return the subsubminor quantity 
 */  public int GetSubSubMinorQuantity(int iIndex) {
    return PriviDorPINVOKE.CUniversalRecord_GetSubSubMinorQuantity(swigCPtr, iIndex);
}

/** 
 * @brief Sets a spare integer (unused at time of writing) in the UR header
 *
 * @param iSpare configuration flag 
 */  public void SetSpare(int iSpare)
 {
     PriviDorPINVOKE.CUniversalRecord_SetSpare(swigCPtr, iSpare);
  }

/** 
 * @brief Gets the spare integer ( unused at time of wring ) in the UR header
 *
 * @return the spare value of the header 
 */  public int GetSpare() {
    return PriviDorPINVOKE.CUniversalRecord_GetSpare(swigCPtr);
}

/** 
 * @brief Sets a configuration integer in the UR header
 *
 * @details Bit 0. the configuration value when set for master formula use categories.
 * @details Bit 1. the formula is a concentrate.
 * @details Bit 2. container formula for separate container sizes.
 * @details Bit 3. cyan formula.
 * @details Bit 4. magenta formula.
 * @details Bit 5. yellow formula.
 * @details Bit 6. black formula.
 * @details Bit 7. white formula.
 * @details Bit 8. threaded Export.
 *
 * @param iMiscFlag configuration flag
 */  public void SetMiscFlag(int iMiscFlag)
 {
     // The flag is stored as one integer holding the bits listed above. To change a single bit,
     // read it with GetMiscFlag, OR or mask the bit, and write the result back; otherwise the
     // other bits are lost. For example, concentrate plus cyan is bits 1 and 3, so 2 | 8 = 10.
     PriviDorPINVOKE.CUniversalRecord_SetMiscFlag(swigCPtr, iMiscFlag);
  }

/** 
 * @brief Gets the configuration flag ( bit ) in the UR header
 *
 * @return the miscellaneous flag ( integer ) changed to bit field 
 */  public int GetMiscFlag() {
    // Returns the whole bit field. Test individual bits with a mask, for example (GetMiscFlag() &
    // 4) != 0 for separate container sizes.
    return PriviDorPINVOKE.CUniversalRecord_GetMiscFlag(swigCPtr);
}

/** 
 * @brief Sets a configuration integer in the UR  for a message id if needed.
 *
 * @param iSpare flag 
 */  public void SetMessageID(int iSpare)
 {
     // Stores the message id passed in. The parameter is named iSpare but it sets the message id,
     // not the spare field.
     PriviDorPINVOKE.CUniversalRecord_SetMessageID(swigCPtr, iSpare);
  }

/** 
 * @brief Gets the message ID in the UR 
 *
 * @return the message ID of the header 
 */  public int GetMessageID() {
    return PriviDorPINVOKE.CUniversalRecord_GetMessageID(swigCPtr);
}
}

}
