/*
 * Holds a base value, an assignment value and a colorant file string fixed at construction.
 * Pigment names and a formulation result can be attached later through setter/getter pairs.
 */
using SoldaTix.Formulation;
using System;
using System.Collections.Generic;

namespace WombatLegacy.Formulation
{
   // Class defines a set of properties used for a simple read only base to assignment linkage.
   // It is cloneable!!

   class BaseToAssignment : ICloneable
   {
      private string _baseValue;
      private string _assignmentValue;
      private string _colorantFileStr;
      private List<string> _pigmentNames;
      private FormulationResult _formulationResult;

      public BaseToAssignment(string baseValue, string assignmentValue, string colorantFileStr)
      {
         _baseValue = baseValue;
         _assignmentValue = assignmentValue;
         _colorantFileStr = colorantFileStr;
         // Pigment names start as an empty list, never null, until SetPigmentNames replaces them.
         _pigmentNames = new List<string>();
      }

      public string GetBaseValue()
      {
         return _baseValue;
      }

      public string GetAssignmentValue()
      {
         return _assignmentValue;
      }

      public string GetColorantFileStr()
      {
         return _colorantFileStr;
      }

      public void SetPigmentNames(List<string> pigmentNames)
      {
         // Stores the caller's list reference, so later changes the caller makes to that list show
         // up here.
         _pigmentNames = pigmentNames;
      }

      public List<string> GetPigmentNames()
      {
         return _pigmentNames;
      }

      public void SetFormulationResult(FormulationResult formulationResult)
      {
         _formulationResult = formulationResult;
      }

      public FormulationResult GetFormulationResult()
      {
         return _formulationResult;
      }

      #region ICloneable Members

      public object Clone()
      {
         // MemberwiseClone is shallow: the clone shares the same pigment list and
         // FormulationResult objects, so changing the list through one instance changes it for
         // both.
         return MemberwiseClone();
      }

      #endregion
   }
}
