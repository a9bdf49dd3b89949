/*
 * Static helpers that condense up to four menu option strings into three slots or one display
 * name. GetCondensedOptionList keeps the options that IsEmpty rejects as empty, merges the third
 * and fourth with a space when four remain, and pads to three with null. GetCondensedOptionListCrf
 * instead joins options 1 and 2 into the first slot and moves option 4 up when option 3 is empty.
 * GetProductName joins the first three slots with single spaces.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix.Utility;

namespace WombatDao.MatchRite
{
   public static class MenuOptionUtils
   {
      public static List<string> GetCondensedOptionList(string option1, string option2, string option3, string option4)
      {
          var list = new List<string> { option1, option2, option3, option4 };

          // Only entries for which IsEmpty is false are kept, in their original order.
          var menuOptionListWithNotNull = list.Where( s => !s.IsEmpty() ).ToList();

          // More than three can only mean all four were kept; "A","B","C","D" becomes "A","B","C
          // D".
          if (menuOptionListWithNotNull.Count > 3)
          {
              return new List<string>
                    {
                        menuOptionListWithNotNull[0],
                        menuOptionListWithNotNull[1],
                        menuOptionListWithNotNull[2] + " " + menuOptionListWithNotNull[3]
                    };
          }

          while (menuOptionListWithNotNull.Count < 3) menuOptionListWithNotNull.Add(null);
          return menuOptionListWithNotNull;
       }

       public static List<string> GetCondensedOptionListCrf(string option1, string option2, string option3, string option4)
       {
           // A space is inserted only when both options are non-null and non-empty; "Int" and
           // "Flat" give "Int Flat".
           string opt1 = option1.EmptyStringIfNull() +
                         (string.IsNullOrEmpty(option1) || string.IsNullOrEmpty(option2) ? "" : " ") +
                         option2.EmptyStringIfNull();
           
           var opt3UsesOption4 = false;
           string opt2 = null;
           // Option 3 takes the second slot when present. Otherwise option 4 moves up and is then
           // left out of the third slot, so it never appears twice.
           if (!option3.IsEmpty())
           {
               opt2 = option3;
           }
           else if (!option4.IsEmpty())
           {
               opt3UsesOption4 = true;
               opt2 = option4;
           }            

           string opt4 = null;
           if (!option4.IsEmpty() && opt3UsesOption4 == false)
           {
               opt4 = option4; 
           }

           // Always exactly three entries; the second and third may be null.
           return new List<string>(3) {opt1, opt2, opt4};
       }

      public static string GetOption1(IEnumerable<string> options)
      {
         // Returns the first option that is not empty, or "" when there is none; the Select is an
         // identity step.
         return
            options.Where(theOption => !theOption.IsEmpty()).
               Select(theOption => theOption).FirstOrDefault() ?? "";
      }

       public static string GetProductName(IList<string> options)
       {
           // Reads only indices 0 to 2, so options must have at least three entries;
           // "Int","Flat","Base" gives "Int Flat Base".
           var name = "";
           if (!options[0].IsEmpty())
           {
               name += options[0];
           }
           if (!options[1].IsEmpty())
           {
               if (!name.IsEmpty())
               {
                   name += " ";
               } 
               name += options[1];
           }
           if (!options[2].IsEmpty())
           {
               if (!name.IsEmpty())
               {
                   name += " ";
               }
               name += options[2];
           }

           return name;
       }
   }
}
