/*
 * Holds one record of values tied to an examination as a flat set of independent auto-properties,
 * with no methods, constructors or validation. The values are grouped by name prefix: four
 * SOFT_TRIAL groups and a SOFT_FINAL, four RGP_TRIAL groups and an RGP_FINAL, an EXISTING_RX, a
 * WEARING group and a NEW_RX. Most groups repeat their members once with a RIGHT suffix and once
 * with a LEFT suffix. Measurements are kept as strings, so text is stored exactly as given, and
 * any parsing or range checking must happen in the code that reads or writes them. No member reads
 * or updates another, so callers may set them in any order.
 */
using System;

namespace SolneLia.Models
{
    /// <summary>
    /// A freshly constructed instance has ID 0 and every other property null, because all members
    /// are auto-properties with no initializers. A null string and an empty string are therefore
    /// different states, and code that shows or saves a record has to decide how to treat each.
    /// </summary>
    public class EXAMINATION_CLENS
    {

        /// <summary>
        /// ID is the only non-nullable value, so it cannot use null to mean "not set". A new
        /// instance reports 0 until something assigns it.
        /// </summary>
        public long ID { get; set; }


        /// <summary>
        /// The audit values are plain settable properties and nothing in the class stamps them.
        /// DATE_ADDED and USER_ADDED stay null unless the caller that creates the record fills them
        /// in.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }

   
        /// <summary>
        /// The user names are free strings with no link to any other object here.
        /// </summary>
        public string USER_ADDED { get; set; }


        /// <summary>
        /// DATE_EDITED and USER_EDITED are independent of the added pair and of each other. An edit
        /// that updates only the date leaves the previous user name in place.
        /// </summary>
        public Nullable<System.DateTime> DATE_EDITED { get; set; }

   
        public string USER_EDITED { get; set; }


        /// <summary>
        /// TIMESTMP is a nullable DateTime like the audit dates, but it is not derived from them.
        /// Nothing here compares it with DATE_EDITED or refreshes it.
        /// </summary>
        public Nullable<System.DateTime> TIMESTMP { get; set; }

   
        /// <summary>
        /// EXAM_ID is the only link to an examination, and because it is nullable a record can
        /// exist with no examination. There is no navigation property, so reaching the examination
        /// needs a separate lookup by this value.
        /// </summary>
        public Nullable<long> EXAM_ID { get; set; }

  
        /// <summary>
        /// Each SOFT_TRIALn group, for n from 1 to 4, has its own date, and nothing orders those
        /// dates. Trial 2 may carry an earlier date than trial 1, or a date while trial 1 has none.
        /// Listing trials by number and sorting them by date can therefore give different orders.
        /// </summary>
        public Nullable<System.DateTime> SOFT_TRIAL1_DATE { get; set; }

        
        /// <summary>
        /// The dominance flags have three states: true, false or null, and null is not the same as
        /// false. The right and left flags are separate properties, so both may be true, both
        /// false, or one null; no rule ties them together.
        /// </summary>
        public Nullable<bool> SOFT_TRIAL1_OCULAR_DOMINANCE_RIGHT { get; set; }

        
        public Nullable<bool> SOFT_TRIAL1_OCULAR_DOMINANCE_LEFT { get; set; }
   
        /// <summary>
        /// Every right-side SOFT_TRIAL1 value from here down is a string, and the left side repeats
        /// the same names ending in LEFT. A change to one side, or to one trial, has to be copied
        /// to the matching members by hand, because nothing derives one from another.
        /// </summary>
        public string SOFT_TRIAL1_BARCODE_RIGHT { get; set; }

    
        public string SOFT_TRIAL1_DESCRIPTION_RIGHT { get; set; }

     
        /// <summary>
        /// Soft trials keep a single base curve and a single diameter per side. The RGP groups keep
        /// three of each, so code that copies a soft trial into an RGP group, or the reverse, must
        /// choose a slot.
        /// </summary>
        public string SOFT_TRIAL1_BASE_CURVE_RIGHT { get; set; }

    
        public string SOFT_TRIAL1_DIAMETER_RIGHT { get; set; }
    
        /// <summary>
        /// Power values are text, so "-1.25" and "-1.250" compare unequal as strings even though
        /// both parse to the same number. Any comparison or sorting by power has to parse first,
        /// and non-numeric or empty text will fail a numeric parse.
        /// </summary>
        public string SOFT_TRIAL1_POWER_SPHERE_RIGHT { get; set; }

        public string SOFT_TRIAL1_POWER_CYLINDER_RIGHT { get; set; }
     
        /// <summary>
        /// Axis is also text, so no whole-number or range check happens when it is assigned;
        /// whatever string is set is stored exactly as given.
        /// </summary>
        public string SOFT_TRIAL1_POWER_AXIS_RIGHT { get; set; }
    
        public string SOFT_TRIAL1_POWER_ADD_RIGHT { get; set; }
 
        /// <summary>
        /// The OVERREF members have the same four parts as the POWER members (sphere, cylinder,
        /// axis, add) but are separate properties. Setting one set never alters the other.
        /// </summary>
        public string SOFT_TRIAL1_OVERREF_SPHERE_RIGHT { get; set; }
  
        public string SOFT_TRIAL1_OVERREF_CYLINDER_RIGHT { get; set; }
     
        public string SOFT_TRIAL1_OVERREF_AXIS_RIGHT { get; set; }
    
        public string SOFT_TRIAL1_OVERREF_ADD_RIGHT { get; set; }
      
        /// <summary>
        /// VA, FIT and NOTE are free text with no length or format limit applied in this class.
        /// </summary>
        public string SOFT_TRIAL1_VA_RIGHT { get; set; }

        public string SOFT_TRIAL1_FIT_RIGHT { get; set; }
     
        public string SOFT_TRIAL1_NOTE_RIGHT { get; set; }
     
        /// <summary>
        /// The left side of trial 1 mirrors the right side member for member, from BARCODE through
        /// NOTE, in the same order.
        /// </summary>
        public string SOFT_TRIAL1_BARCODE_LEFT { get; set; }
   
        public string SOFT_TRIAL1_DESCRIPTION_LEFT { get; set; }
 
        public string SOFT_TRIAL1_BASE_CURVE_LEFT { get; set; }
   
        public string SOFT_TRIAL1_DIAMETER_LEFT { get; set; }
  
        public string SOFT_TRIAL1_POWER_SPHERE_LEFT { get; set; }
    
        public string SOFT_TRIAL1_POWER_CYLINDER_LEFT { get; set; }
     
        public string SOFT_TRIAL1_POWER_AXIS_LEFT { get; set; }

        public string SOFT_TRIAL1_POWER_ADD_LEFT { get; set; }
      
        public string SOFT_TRIAL1_OVERREF_SPHERE_LEFT { get; set; }
   
        public string SOFT_TRIAL1_OVERREF_CYLINDER_LEFT { get; set; }
   
        public string SOFT_TRIAL1_OVERREF_AXIS_LEFT { get; set; }
      
        public string SOFT_TRIAL1_OVERREF_ADD_LEFT { get; set; }
       
        public string SOFT_TRIAL1_VA_LEFT { get; set; }
    
        public string SOFT_TRIAL1_FIT_LEFT { get; set; }

        public string SOFT_TRIAL1_NOTE_LEFT { get; set; }
        /// <summary>
        /// DNHML and MONO_DN for both sides are declared after the left-side note rather than next
        /// to the other power members. The same layout is repeated in all four soft trials and all
        /// four RGP trials, and these are ordinary string members of the trial like the rest.
        /// </summary>
        public string SOFT_TRIAL1_POWER_DNHML_RIGHT { get; set; }
        public string SOFT_TRIAL1_POWER_MONO_DN_RIGHT { get; set; }
        public string SOFT_TRIAL1_POWER_DNHML_LEFT { get; set; }
        public string SOFT_TRIAL1_POWER_MONO_DN_LEFT { get; set; }
    
        /// <summary>
        /// SOFT_TRIAL2 repeats the trial 1 shape exactly with the prefix changed. A member added to
        /// one soft trial needs adding to the other three to keep them parallel.
        /// </summary>
        public Nullable<System.DateTime> SOFT_TRIAL2_DATE { get; set; }
     
        public Nullable<bool> SOFT_TRIAL2_OCULAR_DOMINANCE_RIGHT { get; set; }
     
        public Nullable<bool> SOFT_TRIAL2_OCULAR_DOMINANCE_LEFT { get; set; }
     
        /// <summary>
        /// BARCODE and DESCRIPTION are independent strings; setting a barcode does not fill in the
        /// description or the size and power members.
        /// </summary>
        public string SOFT_TRIAL2_BARCODE_RIGHT { get; set; }
      
        public string SOFT_TRIAL2_DESCRIPTION_RIGHT { get; set; }
 
        public string SOFT_TRIAL2_BASE_CURVE_RIGHT { get; set; }

        public string SOFT_TRIAL2_DIAMETER_RIGHT { get; set; }
  
        public string SOFT_TRIAL2_POWER_SPHERE_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_POWER_CYLINDER_RIGHT { get; set; }
      
        public string SOFT_TRIAL2_POWER_AXIS_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_POWER_ADD_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_OVERREF_SPHERE_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_OVERREF_CYLINDER_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_OVERREF_AXIS_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_OVERREF_ADD_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_VA_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_FIT_RIGHT { get; set; }
      
        public string SOFT_TRIAL2_NOTE_RIGHT { get; set; }
     
        public string SOFT_TRIAL2_BARCODE_LEFT { get; set; }
 
        public string SOFT_TRIAL2_DESCRIPTION_LEFT { get; set; }
      
        public string SOFT_TRIAL2_BASE_CURVE_LEFT { get; set; }
   
        public string SOFT_TRIAL2_DIAMETER_LEFT { get; set; }
    
        public string SOFT_TRIAL2_POWER_SPHERE_LEFT { get; set; }
      
        public string SOFT_TRIAL2_POWER_CYLINDER_LEFT { get; set; }
    
        public string SOFT_TRIAL2_POWER_AXIS_LEFT { get; set; }
   
        public string SOFT_TRIAL2_POWER_ADD_LEFT { get; set; }
      
        public string SOFT_TRIAL2_OVERREF_SPHERE_LEFT { get; set; }
     
        public string SOFT_TRIAL2_OVERREF_CYLINDER_LEFT { get; set; }
    
        public string SOFT_TRIAL2_OVERREF_AXIS_LEFT { get; set; }
    
        public string SOFT_TRIAL2_OVERREF_ADD_LEFT { get; set; }
      
        public string SOFT_TRIAL2_VA_LEFT { get; set; }
     
        public string SOFT_TRIAL2_FIT_LEFT { get; set; }
    
        public string SOFT_TRIAL2_NOTE_LEFT { get; set; }
        public string SOFT_TRIAL2_POWER_DNHML_RIGHT { get; set; }
        public string SOFT_TRIAL2_POWER_MONO_DN_RIGHT { get; set; }
        public string SOFT_TRIAL2_POWER_DNHML_LEFT { get; set; }
        public string SOFT_TRIAL2_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// SOFT_TRIAL3 starts straight after trial 2's DNHML and MONO_DN members. Its date is
        /// nullable like the others, so a trial can hold values without a date.
        /// </summary>
        public Nullable<System.DateTime> SOFT_TRIAL3_DATE { get; set; }
      
        public Nullable<bool> SOFT_TRIAL3_OCULAR_DOMINANCE_RIGHT { get; set; }
  
        public Nullable<bool> SOFT_TRIAL3_OCULAR_DOMINANCE_LEFT { get; set; }
      
        public string SOFT_TRIAL3_BARCODE_RIGHT { get; set; }
      
        public string SOFT_TRIAL3_DESCRIPTION_RIGHT { get; set; }
    
        public string SOFT_TRIAL3_BASE_CURVE_RIGHT { get; set; }
   
        public string SOFT_TRIAL3_DIAMETER_RIGHT { get; set; }
        public string SOFT_TRIAL3_POWER_SPHERE_RIGHT { get; set; }
    
        public string SOFT_TRIAL3_POWER_CYLINDER_RIGHT { get; set; }
     
        public string SOFT_TRIAL3_POWER_AXIS_RIGHT { get; set; }
     
        public string SOFT_TRIAL3_POWER_ADD_RIGHT { get; set; }
     
        public string SOFT_TRIAL3_OVERREF_SPHERE_RIGHT { get; set; }

        public string SOFT_TRIAL3_OVERREF_CYLINDER_RIGHT { get; set; }
  
        public string SOFT_TRIAL3_OVERREF_AXIS_RIGHT { get; set; }

        public string SOFT_TRIAL3_OVERREF_ADD_RIGHT { get; set; }
  
        public string SOFT_TRIAL3_VA_RIGHT { get; set; }
      
        public string SOFT_TRIAL3_FIT_RIGHT { get; set; }
    
        public string SOFT_TRIAL3_NOTE_RIGHT { get; set; }
     
        public string SOFT_TRIAL3_BARCODE_LEFT { get; set; }
     
        public string SOFT_TRIAL3_DESCRIPTION_LEFT { get; set; }

        public string SOFT_TRIAL3_BASE_CURVE_LEFT { get; set; }

        public string SOFT_TRIAL3_DIAMETER_LEFT { get; set; }
     
        public string SOFT_TRIAL3_POWER_SPHERE_LEFT { get; set; }
    
        public string SOFT_TRIAL3_POWER_CYLINDER_LEFT { get; set; }
    
        public string SOFT_TRIAL3_POWER_AXIS_LEFT { get; set; }
        public string SOFT_TRIAL3_POWER_ADD_LEFT { get; set; }
     
        public string SOFT_TRIAL3_OVERREF_SPHERE_LEFT { get; set; }
   
        public string SOFT_TRIAL3_OVERREF_CYLINDER_LEFT { get; set; }
    
        public string SOFT_TRIAL3_OVERREF_AXIS_LEFT { get; set; }
      
        public string SOFT_TRIAL3_OVERREF_ADD_LEFT { get; set; }
       
        public string SOFT_TRIAL3_VA_LEFT { get; set; }
     
        public string SOFT_TRIAL3_FIT_LEFT { get; set; }

        public string SOFT_TRIAL3_NOTE_LEFT { get; set; }
        public string SOFT_TRIAL3_POWER_DNHML_RIGHT { get; set; }
        public string SOFT_TRIAL3_POWER_MONO_DN_RIGHT { get; set; }
        public string SOFT_TRIAL3_POWER_DNHML_LEFT { get; set; }
        public string SOFT_TRIAL3_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// SOFT_TRIAL4 is the last numbered soft trial. Trials are not held in a collection, so
        /// supporting another trial means adding a whole new set of named properties rather than an
        /// item.
        /// </summary>
        public Nullable<System.DateTime> SOFT_TRIAL4_DATE { get; set; }
     
        public Nullable<bool> SOFT_TRIAL4_OCULAR_DOMINANCE_RIGHT { get; set; }
     
        public Nullable<bool> SOFT_TRIAL4_OCULAR_DOMINANCE_LEFT { get; set; }
    
        public string SOFT_TRIAL4_BARCODE_RIGHT { get; set; }
   
        public string SOFT_TRIAL4_DESCRIPTION_RIGHT { get; set; }
     
        public string SOFT_TRIAL4_BASE_CURVE_RIGHT { get; set; }
 
        public string SOFT_TRIAL4_DIAMETER_RIGHT { get; set; }
      
        public string SOFT_TRIAL4_POWER_SPHERE_RIGHT { get; set; }
     
        public string SOFT_TRIAL4_POWER_CYLINDER_RIGHT { get; set; }
   
        public string SOFT_TRIAL4_POWER_AXIS_RIGHT { get; set; }
     
        public string SOFT_TRIAL4_POWER_ADD_RIGHT { get; set; }
     
        public string SOFT_TRIAL4_OVERREF_SPHERE_RIGHT { get; set; }
 
        public string SOFT_TRIAL4_OVERREF_CYLINDER_RIGHT { get; set; }

        public string SOFT_TRIAL4_OVERREF_AXIS_RIGHT { get; set; }

        public string SOFT_TRIAL4_OVERREF_ADD_RIGHT { get; set; }

        public string SOFT_TRIAL4_VA_RIGHT { get; set; }

        public string SOFT_TRIAL4_FIT_RIGHT { get; set; }
 
        public string SOFT_TRIAL4_NOTE_RIGHT { get; set; }
   
        public string SOFT_TRIAL4_BARCODE_LEFT { get; set; }
   
        public string SOFT_TRIAL4_DESCRIPTION_LEFT { get; set; }
   
        public string SOFT_TRIAL4_BASE_CURVE_LEFT { get; set; }
 
        public string SOFT_TRIAL4_DIAMETER_LEFT { get; set; }
   
        public string SOFT_TRIAL4_POWER_SPHERE_LEFT { get; set; }
     
        public string SOFT_TRIAL4_POWER_CYLINDER_LEFT { get; set; }
     
        public string SOFT_TRIAL4_POWER_AXIS_LEFT { get; set; }
     
        public string SOFT_TRIAL4_POWER_ADD_LEFT { get; set; }
     
        public string SOFT_TRIAL4_OVERREF_SPHERE_LEFT { get; set; }
 
        public string SOFT_TRIAL4_OVERREF_CYLINDER_LEFT { get; set; }
     
        public string SOFT_TRIAL4_OVERREF_AXIS_LEFT { get; set; }

        public string SOFT_TRIAL4_OVERREF_ADD_LEFT { get; set; }

        public string SOFT_TRIAL4_VA_LEFT { get; set; }

        public string SOFT_TRIAL4_FIT_LEFT { get; set; }

        public string SOFT_TRIAL4_NOTE_LEFT { get; set; }
        public string SOFT_TRIAL4_POWER_DNHML_RIGHT { get; set; }
        public string SOFT_TRIAL4_POWER_MONO_DN_RIGHT { get; set; }
        public string SOFT_TRIAL4_POWER_DNHML_LEFT { get; set; }
        public string SOFT_TRIAL4_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// SOFT_FINAL has no date, dominance flags, OVERREF, VA or FIT members, and it keeps one
        /// shared note instead of a note per side. Copying a trial into the final therefore has
        /// nowhere to put those values.
        /// </summary>
        public string SOFT_FINAL_BARCODE_RIGHT { get; set; }
      
        public string SOFT_FINAL_DESCRIPTION_RIGHT { get; set; }
     
        public string SOFT_FINAL_BASE_CURVE_RIGHT { get; set; }

        public string SOFT_FINAL_DIAMETER_RIGHT { get; set; }
      
        public string SOFT_FINAL_POWER_SPHERE_RIGHT { get; set; }
      
        public string SOFT_FINAL_POWER_CYLINDER_RIGHT { get; set; }
    
        public string SOFT_FINAL_POWER_AXIS_RIGHT { get; set; }
    
        public string SOFT_FINAL_POWER_ADD_RIGHT { get; set; }
 
        /// <summary>
        /// Unlike the trials, the soft final places DNHML and MONO_DN inside each side's block,
        /// right after ADD.
        /// </summary>
        public string SOFT_FINAL_POWER_DNHML_RIGHT { get; set; }

        public string SOFT_FINAL_POWER_MONO_DN_RIGHT { get; set; }
   
        public string SOFT_FINAL_BARCODE_LEFT { get; set; }
     
        public string SOFT_FINAL_DESCRIPTION_LEFT { get; set; }

        public string SOFT_FINAL_BASE_CURVE_LEFT { get; set; }

        public string SOFT_FINAL_DIAMETER_LEFT { get; set; }

        public string SOFT_FINAL_POWER_SPHERE_LEFT { get; set; }

        public string SOFT_FINAL_POWER_CYLINDER_LEFT { get; set; }

        public string SOFT_FINAL_POWER_AXIS_LEFT { get; set; }

        public string SOFT_FINAL_POWER_ADD_LEFT { get; set; }

        public string SOFT_FINAL_POWER_DNHML_LEFT { get; set; }

        public string SOFT_FINAL_POWER_MONO_DN_LEFT { get; set; }
    
        /// <summary>
        /// SOFT_FINAL_NOTE covers both sides. If a trial's NOTE_RIGHT and NOTE_LEFT are both
        /// carried into the final, they have to be combined into this one string.
        /// </summary>
        public string SOFT_FINAL_NOTE { get; set; }
      
        /// <summary>
        /// Compared with the soft trials, the RGP_TRIALn groups add a DESIGN string shared by both
        /// sides. Each side also gets three base curves, three diameters and an OPTIC_SIZE.
        /// </summary>
        public Nullable<System.DateTime> RGP_TRIAL1_DATE { get; set; }
    
        /// <summary>
        /// DESIGN has no RIGHT or LEFT suffix, so one value applies to both sides of the trial.
        /// </summary>
        public string RGP_TRIAL1_DESIGN { get; set; }
    
        public Nullable<bool> RGP_TRIAL1_OCULAR_DOMINANCE_RIGHT { get; set; }
    
        public Nullable<bool> RGP_TRIAL1_OCULAR_DOMINANCE_LEFT { get; set; }
   
        public string RGP_TRIAL1_BARCODE_RIGHT { get; set; }
     
        public string RGP_TRIAL1_DESCRIPTION_RIGHT { get; set; }
   
        /// <summary>
        /// The three base curves are separate strings with no ordering rule. BASE_CURVE2 may be set
        /// while BASE_CURVE1 is null, so code that reads them should not stop at the first null.
        /// </summary>
        public string RGP_TRIAL1_BASE_CURVE1_RIGHT { get; set; }
   
        public string RGP_TRIAL1_BASE_CURVE2_RIGHT { get; set; }

        public string RGP_TRIAL1_BASE_CURVE3_RIGHT { get; set; }

        /// <summary>
        /// The diameters follow the same three-slot pattern and are text, unlike the RGP_FINAL
        /// total diameters, which are nullable doubles.
        /// </summary>
        public string RGP_TRIAL1_DIAMETER1_RIGHT { get; set; }

        public string RGP_TRIAL1_DIAMETER2_RIGHT { get; set; }

        public string RGP_TRIAL1_DIAMETER3_RIGHT { get; set; }

        public string RGP_TRIAL1_POWER_SPHERE_RIGHT { get; set; }
     
        public string RGP_TRIAL1_POWER_CYLINDER_RIGHT { get; set; }
   
        public string RGP_TRIAL1_POWER_AXIS_RIGHT { get; set; }
    
        public string RGP_TRIAL1_POWER_ADD_RIGHT { get; set; }
   
        public string RGP_TRIAL1_OVERREF_SPHERE_RIGHT { get; set; }
   
        public string RGP_TRIAL1_OVERREF_CYLINDER_RIGHT { get; set; }

        public string RGP_TRIAL1_OVERREF_AXIS_RIGHT { get; set; }
     
        public string RGP_TRIAL1_OVERREF_ADD_RIGHT { get; set; }
     
        public string RGP_TRIAL1_VA_RIGHT { get; set; }
   
        public string RGP_TRIAL1_FIT_RIGHT { get; set; }
   
        /// <summary>
        /// OPTIC_SIZE is kept per side and sits after FIT and before NOTE.
        /// </summary>
        public string RGP_TRIAL1_OPTIC_SIZE_RIGHT { get; set; }

        public string RGP_TRIAL1_NOTE_RIGHT { get; set; }
     
        public string RGP_TRIAL1_BARCODE_LEFT { get; set; }
     
        public string RGP_TRIAL1_DESCRIPTION_LEFT { get; set; }
    
        public string RGP_TRIAL1_BASE_CURVE1_LEFT { get; set; }
   
        public string RGP_TRIAL1_BASE_CURVE2_LEFT { get; set; }
   
        public string RGP_TRIAL1_BASE_CURVE3_LEFT { get; set; }
    
        public string RGP_TRIAL1_DIAMETER1_LEFT { get; set; }
     
        public string RGP_TRIAL1_DIAMETER2_LEFT { get; set; }

        public string RGP_TRIAL1_DIAMETER3_LEFT { get; set; }

        public string RGP_TRIAL1_POWER_SPHERE_LEFT { get; set; }
      
        public string RGP_TRIAL1_POWER_CYLINDER_LEFT { get; set; }
     
        public string RGP_TRIAL1_POWER_AXIS_LEFT { get; set; }

        public string RGP_TRIAL1_POWER_ADD_LEFT { get; set; }
      
        public string RGP_TRIAL1_OVERREF_SPHERE_LEFT { get; set; }
     
        public string RGP_TRIAL1_OVERREF_CYLINDER_LEFT { get; set; }
   
        public string RGP_TRIAL1_OVERREF_AXIS_LEFT { get; set; }
      
        public string RGP_TRIAL1_OVERREF_ADD_LEFT { get; set; }
      
        public string RGP_TRIAL1_VA_LEFT { get; set; }
      
        public string RGP_TRIAL1_FIT_LEFT { get; set; }
    
        public string RGP_TRIAL1_OPTIC_SIZE_LEFT { get; set; }
     
        public string RGP_TRIAL1_NOTE_LEFT { get; set; }
        /// <summary>
        /// As in the soft trials, DNHML and MONO_DN for both sides follow the left note.
        /// </summary>
        public string RGP_TRIAL1_POWER_DNHML_RIGHT { get; set; }
        public string RGP_TRIAL1_POWER_MONO_DN_RIGHT { get; set; }
        public string RGP_TRIAL1_POWER_DNHML_LEFT { get; set; }
        public string RGP_TRIAL1_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// RGP_TRIAL2 repeats the trial 1 shape: date, DESIGN and two dominance flags, then the
        /// right block and the left block.
        /// </summary>
        public Nullable<System.DateTime> RGP_TRIAL2_DATE { get; set; }
     
        public string RGP_TRIAL2_DESIGN { get; set; }
     
        public Nullable<bool> RGP_TRIAL2_OCULAR_DOMINANCE_RIGHT { get; set; }
     
        public Nullable<bool> RGP_TRIAL2_OCULAR_DOMINANCE_LEFT { get; set; }
      
        public string RGP_TRIAL2_BARCODE_RIGHT { get; set; }
    
        public string RGP_TRIAL2_DESCRIPTION_RIGHT { get; set; }
        public string RGP_TRIAL2_BASE_CURVE1_RIGHT { get; set; }

        public string RGP_TRIAL2_BASE_CURVE2_RIGHT { get; set; }

        public string RGP_TRIAL2_BASE_CURVE3_RIGHT { get; set; }
  
        public string RGP_TRIAL2_DIAMETER1_RIGHT { get; set; }
   
        public string RGP_TRIAL2_DIAMETER2_RIGHT { get; set; }
   
        public string RGP_TRIAL2_DIAMETER3_RIGHT { get; set; }
  
        public string RGP_TRIAL2_POWER_SPHERE_RIGHT { get; set; }
     
        public string RGP_TRIAL2_POWER_CYLINDER_RIGHT { get; set; }
    
        public string RGP_TRIAL2_POWER_AXIS_RIGHT { get; set; }
  
        public string RGP_TRIAL2_POWER_ADD_RIGHT { get; set; }
      
        public string RGP_TRIAL2_OVERREF_SPHERE_RIGHT { get; set; }
    
        public string RGP_TRIAL2_OVERREF_CYLINDER_RIGHT { get; set; }
   
        public string RGP_TRIAL2_OVERREF_AXIS_RIGHT { get; set; }
     
        public string RGP_TRIAL2_OVERREF_ADD_RIGHT { get; set; }
      
        public string RGP_TRIAL2_VA_RIGHT { get; set; }
      
        public string RGP_TRIAL2_FIT_RIGHT { get; set; }

        public string RGP_TRIAL2_OPTIC_SIZE_RIGHT { get; set; }
     
        public string RGP_TRIAL2_NOTE_RIGHT { get; set; }
      
        public string RGP_TRIAL2_BARCODE_LEFT { get; set; }
     
        public string RGP_TRIAL2_DESCRIPTION_LEFT { get; set; }
  
        public string RGP_TRIAL2_BASE_CURVE1_LEFT { get; set; }
   
        public string RGP_TRIAL2_BASE_CURVE2_LEFT { get; set; }
   
        public string RGP_TRIAL2_BASE_CURVE3_LEFT { get; set; }
     
        public string RGP_TRIAL2_DIAMETER1_LEFT { get; set; }
     
        public string RGP_TRIAL2_DIAMETER2_LEFT { get; set; }
       
        public string RGP_TRIAL2_DIAMETER3_LEFT { get; set; }
     
        public string RGP_TRIAL2_POWER_SPHERE_LEFT { get; set; }
     
        public string RGP_TRIAL2_POWER_CYLINDER_LEFT { get; set; }
     
        public string RGP_TRIAL2_POWER_AXIS_LEFT { get; set; }
      
        public string RGP_TRIAL2_POWER_ADD_LEFT { get; set; }
      
        public string RGP_TRIAL2_OVERREF_SPHERE_LEFT { get; set; }
      
        public string RGP_TRIAL2_OVERREF_CYLINDER_LEFT { get; set; }
     
        public string RGP_TRIAL2_OVERREF_AXIS_LEFT { get; set; }
    
        public string RGP_TRIAL2_OVERREF_ADD_LEFT { get; set; }
     
        public string RGP_TRIAL2_VA_LEFT { get; set; }
     
        public string RGP_TRIAL2_FIT_LEFT { get; set; }
      
        public string RGP_TRIAL2_OPTIC_SIZE_LEFT { get; set; }
     
        public string RGP_TRIAL2_NOTE_LEFT { get; set; }
        public string RGP_TRIAL2_POWER_DNHML_RIGHT { get; set; }
        public string RGP_TRIAL2_POWER_MONO_DN_RIGHT { get; set; }
        public string RGP_TRIAL2_POWER_DNHML_LEFT { get; set; }
        public string RGP_TRIAL2_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// RGP_TRIAL3 is laid out the same way. Its values are independent of trial 2, and nothing
        /// carries a value forward from one trial to the next.
        /// </summary>
        public Nullable<System.DateTime> RGP_TRIAL3_DATE { get; set; }
     
        public string RGP_TRIAL3_DESIGN { get; set; }
     
        public Nullable<bool> RGP_TRIAL3_OCULAR_DOMINANCE_RIGHT { get; set; }

        public Nullable<bool> RGP_TRIAL3_OCULAR_DOMINANCE_LEFT { get; set; }
   
        public string RGP_TRIAL3_BARCODE_RIGHT { get; set; }
    
        public string RGP_TRIAL3_DESCRIPTION_RIGHT { get; set; }
    
        public string RGP_TRIAL3_BASE_CURVE1_RIGHT { get; set; }
    
        public string RGP_TRIAL3_BASE_CURVE2_RIGHT { get; set; }
   
        public string RGP_TRIAL3_BASE_CURVE3_RIGHT { get; set; }
   
        public string RGP_TRIAL3_DIAMETER1_RIGHT { get; set; }
    
        public string RGP_TRIAL3_DIAMETER2_RIGHT { get; set; }
     
        public string RGP_TRIAL3_DIAMETER3_RIGHT { get; set; }
      
        public string RGP_TRIAL3_POWER_SPHERE_RIGHT { get; set; }
      
        public string RGP_TRIAL3_POWER_CYLINDER_RIGHT { get; set; }
  
        public string RGP_TRIAL3_POWER_AXIS_RIGHT { get; set; }
     
        public string RGP_TRIAL3_POWER_ADD_RIGHT { get; set; }
     
        public string RGP_TRIAL3_OVERREF_SPHERE_RIGHT { get; set; }
      
        public string RGP_TRIAL3_OVERREF_CYLINDER_RIGHT { get; set; }

        public string RGP_TRIAL3_OVERREF_AXIS_RIGHT { get; set; }

        public string RGP_TRIAL3_OVERREF_ADD_RIGHT { get; set; }

        public string RGP_TRIAL3_VA_RIGHT { get; set; }

        public string RGP_TRIAL3_FIT_RIGHT { get; set; }

        public string RGP_TRIAL3_OPTIC_SIZE_RIGHT { get; set; }
     
        public string RGP_TRIAL3_NOTE_RIGHT { get; set; }
      
        public string RGP_TRIAL3_BARCODE_LEFT { get; set; }
     
        public string RGP_TRIAL3_DESCRIPTION_LEFT { get; set; }

        public string RGP_TRIAL3_BASE_CURVE1_LEFT { get; set; }
     
        public string RGP_TRIAL3_BASE_CURVE2_LEFT { get; set; }
   
        public string RGP_TRIAL3_BASE_CURVE3_LEFT { get; set; }
    
        public string RGP_TRIAL3_DIAMETER1_LEFT { get; set; }
     
        public string RGP_TRIAL3_DIAMETER2_LEFT { get; set; }
    
        public string RGP_TRIAL3_DIAMETER3_LEFT { get; set; }
     
        public string RGP_TRIAL3_POWER_SPHERE_LEFT { get; set; }
     
        public string RGP_TRIAL3_POWER_CYLINDER_LEFT { get; set; }
      
        public string RGP_TRIAL3_POWER_AXIS_LEFT { get; set; }
      
        public string RGP_TRIAL3_POWER_ADD_LEFT { get; set; }
      
        public string RGP_TRIAL3_OVERREF_SPHERE_LEFT { get; set; }
        public string RGP_TRIAL3_OVERREF_CYLINDER_LEFT { get; set; }
     
        public string RGP_TRIAL3_OVERREF_AXIS_LEFT { get; set; }
      
        public string RGP_TRIAL3_OVERREF_ADD_LEFT { get; set; }
     
        public string RGP_TRIAL3_VA_LEFT { get; set; }
     
        public string RGP_TRIAL3_FIT_LEFT { get; set; }
      
        public string RGP_TRIAL3_OPTIC_SIZE_LEFT { get; set; }
     
        public string RGP_TRIAL3_NOTE_LEFT { get; set; }
        public string RGP_TRIAL3_POWER_DNHML_RIGHT { get; set; }
        public string RGP_TRIAL3_POWER_MONO_DN_RIGHT { get; set; }
        public string RGP_TRIAL3_POWER_DNHML_LEFT { get; set; }
        public string RGP_TRIAL3_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// RGP_TRIAL4 is the last numbered RGP trial, and as with the soft trials there is no list
        /// to extend.
        /// </summary>
        public Nullable<System.DateTime> RGP_TRIAL4_DATE { get; set; }
   
        public string RGP_TRIAL4_DESIGN { get; set; }
   
        public Nullable<bool> RGP_TRIAL4_OCULAR_DOMINANCE_RIGHT { get; set; }
    
        public Nullable<bool> RGP_TRIAL4_OCULAR_DOMINANCE_LEFT { get; set; }
   
        public string RGP_TRIAL4_BARCODE_RIGHT { get; set; }
    
        public string RGP_TRIAL4_DESCRIPTION_RIGHT { get; set; }

        public string RGP_TRIAL4_BASE_CURVE1_RIGHT { get; set; }
     
        public string RGP_TRIAL4_BASE_CURVE2_RIGHT { get; set; }
     
        public string RGP_TRIAL4_BASE_CURVE3_RIGHT { get; set; }
  
        public string RGP_TRIAL4_DIAMETER1_RIGHT { get; set; }

        public string RGP_TRIAL4_DIAMETER2_RIGHT { get; set; }

        public string RGP_TRIAL4_DIAMETER3_RIGHT { get; set; }

        public string RGP_TRIAL4_POWER_SPHERE_RIGHT { get; set; }
      
        public string RGP_TRIAL4_POWER_CYLINDER_RIGHT { get; set; }
   
        public string RGP_TRIAL4_POWER_AXIS_RIGHT { get; set; }
     
        public string RGP_TRIAL4_POWER_ADD_RIGHT { get; set; }
     
        public string RGP_TRIAL4_OVERREF_SPHERE_RIGHT { get; set; }
    
        public string RGP_TRIAL4_OVERREF_CYLINDER_RIGHT { get; set; }
      
        public string RGP_TRIAL4_OVERREF_AXIS_RIGHT { get; set; }
    
        public string RGP_TRIAL4_OVERREF_ADD_RIGHT { get; set; }
     
        public string RGP_TRIAL4_VA_RIGHT { get; set; }
      
        public string RGP_TRIAL4_FIT_RIGHT { get; set; }
   
        public string RGP_TRIAL4_OPTIC_SIZE_RIGHT { get; set; }
     
        public string RGP_TRIAL4_NOTE_RIGHT { get; set; }
     
        public string RGP_TRIAL4_BARCODE_LEFT { get; set; }
     
        public string RGP_TRIAL4_DESCRIPTION_LEFT { get; set; }
     
        public string RGP_TRIAL4_BASE_CURVE1_LEFT { get; set; }
      
        public string RGP_TRIAL4_BASE_CURVE2_LEFT { get; set; }
      
        public string RGP_TRIAL4_BASE_CURVE3_LEFT { get; set; }
     
        public string RGP_TRIAL4_DIAMETER1_LEFT { get; set; }

        public string RGP_TRIAL4_DIAMETER2_LEFT { get; set; }
      
        public string RGP_TRIAL4_DIAMETER3_LEFT { get; set; }
   
        public string RGP_TRIAL4_POWER_SPHERE_LEFT { get; set; }
     
        public string RGP_TRIAL4_POWER_CYLINDER_LEFT { get; set; }
     
        public string RGP_TRIAL4_POWER_AXIS_LEFT { get; set; }
     
        public string RGP_TRIAL4_POWER_ADD_LEFT { get; set; }
      
        public string RGP_TRIAL4_OVERREF_SPHERE_LEFT { get; set; }

        public string RGP_TRIAL4_OVERREF_CYLINDER_LEFT { get; set; }

        public string RGP_TRIAL4_OVERREF_AXIS_LEFT { get; set; }

        public string RGP_TRIAL4_OVERREF_ADD_LEFT { get; set; }

        public string RGP_TRIAL4_VA_LEFT { get; set; }

        public string RGP_TRIAL4_FIT_LEFT { get; set; }
   
        public string RGP_TRIAL4_OPTIC_SIZE_LEFT { get; set; }
     
        public string RGP_TRIAL4_NOTE_LEFT { get; set; }
        public string RGP_TRIAL4_POWER_DNHML_RIGHT { get; set; }
        public string RGP_TRIAL4_POWER_MONO_DN_RIGHT { get; set; }
        public string RGP_TRIAL4_POWER_DNHML_LEFT { get; set; }
        public string RGP_TRIAL4_POWER_MONO_DN_LEFT { get; set; }
        /// <summary>
        /// RGP_FINAL has no date, dominance flags, OVERREF, VA or FIT members, and keeps a single
        /// note. It adds MATERIAL, a TINT per side, a second sphere power per side and a numeric
        /// total diameter per side.
        /// </summary>
        public string RGP_FINAL_DESIGN { get; set; }
       
        /// <summary>
        /// DESIGN and MATERIAL have no side suffix, so one value covers both sides, while TINT is
        /// kept per side.
        /// </summary>
        public string RGP_FINAL_MATERIAL { get; set; }
     
        public string RGP_FINAL_TINT_RIGHT { get; set; }
    
        public string RGP_FINAL_BARCODE_RIGHT { get; set; }
     
        public string RGP_FINAL_DESCRIPTION_RIGHT { get; set; }
  
        public string RGP_FINAL_BASE_CURVE1_RIGHT { get; set; }
      
        public string RGP_FINAL_BASE_CURVE2_RIGHT { get; set; }
      
        public string RGP_FINAL_BASE_CURVE3_RIGHT { get; set; }
    
        public string RGP_FINAL_DIAMETER1_RIGHT { get; set; }
     
        public string RGP_FINAL_DIAMETER2_RIGHT { get; set; }
    
        public string RGP_FINAL_DIAMETER3_RIGHT { get; set; }
    
        /// <summary>
        /// The final has POWER_SPHERE1 and POWER_SPHERE2 where the trials have one POWER_SPHERE.
        /// Carrying a trial's sphere into the final means choosing a slot, and mapping the final
        /// back to a trial shape gives two values for one member.
        /// </summary>
        public string RGP_FINAL_POWER_SPHERE1_RIGHT { get; set; }
     
        public string RGP_FINAL_POWER_SPHERE2_RIGHT { get; set; }
      
        public string RGP_FINAL_POWER_CYLINDER_RIGHT { get; set; }
      
        public string RGP_FINAL_POWER_AXIS_RIGHT { get; set; }
    
        public string RGP_FINAL_POWER_ADD_RIGHT { get; set; }
      
        public string RGP_FINAL_POWER_DNHML_RIGHT { get; set; }
     
        public string RGP_FINAL_OPTIC_SIZE_RIGHT { get; set; }
      
        /// <summary>
        /// TOTAL_DIAM is a nullable double rather than text, so it cannot hold non-numeric input
        /// and compares numerically: 9.6 and 9.60 are the same value here, though they would differ
        /// as strings. It is not computed from the DIAMETER1 to DIAMETER3 strings, and nothing
        /// keeps them in step.
        /// </summary>
        public Nullable<double> RGP_FINAL_TOTAL_DIAM_RIGHT { get; set; }
    
        /// <summary>
        /// RGP_FINAL_NOTE is declared between the right and left blocks but carries no side suffix
        /// and belongs to neither.
        /// </summary>
        public string RGP_FINAL_NOTE { get; set; }
      
        public string RGP_FINAL_TINT_LEFT { get; set; }
     
        public string RGP_FINAL_BARCODE_LEFT { get; set; }
     
        public string RGP_FINAL_DESCRIPTION_LEFT { get; set; }
    
        public string RGP_FINAL_BASE_CURVE1_LEFT { get; set; }
     
        public string RGP_FINAL_BASE_CURVE2_LEFT { get; set; }
   
        public string RGP_FINAL_BASE_CURVE3_LEFT { get; set; }
    
        public string RGP_FINAL_DIAMETER1_LEFT { get; set; }
     
        public string RGP_FINAL_DIAMETER2_LEFT { get; set; }
    
        public string RGP_FINAL_DIAMETER3_LEFT { get; set; }
      
        public string RGP_FINAL_POWER_SPHERE1_LEFT { get; set; }
     
        public string RGP_FINAL_POWER_SPHERE2_LEFT { get; set; }
     
        public string RGP_FINAL_POWER_CYLINDER_LEFT { get; set; }
    
        public string RGP_FINAL_POWER_AXIS_LEFT { get; set; }
  
        public string RGP_FINAL_POWER_ADD_LEFT { get; set; }
        
        public string RGP_FINAL_POWER_DNHML_LEFT { get; set; }
       
        public string RGP_FINAL_OPTIC_SIZE_LEFT { get; set; }

        /// <summary>
        /// The left side ends with its own TOTAL_DIAM, which is independent of the right one;
        /// setting one leaves the other null or unchanged.
        /// </summary>
        public Nullable<double> RGP_FINAL_TOTAL_DIAM_LEFT { get; set; }
       
        /// <summary>
        /// MONO_DN for both sides is declared after the left block, while DNHML sits inside each
        /// side's block right after ADD.
        /// </summary>
        public string RGP_FINAL_POWER_MONO_DN_RIGHT { get; set; }

        public string RGP_FINAL_POWER_MONO_DN_LEFT { get; set; }
  
        /// <summary>
        /// EXISTING_RX uses DOMINANCE rather than OCULAR_DOMINANCE in its flag names, and it has no
        /// date, OVERREF, VA or FIT members. Code that maps trial members here by name has to
        /// account for the different flag names.
        /// </summary>
        public Nullable<bool> EXISTING_RX_DOMINANCE_RIGHT { get; set; }

        public Nullable<bool> EXISTING_RX_DOMINANCE_LEFT { get; set; }

        /// <summary>
        /// EXISTING_RX keeps the RGP final's per-side sizes: three base curves, three diameters and
        /// two sphere powers. It has no TINT or TOTAL_DIAM.
        /// </summary>
        public string EXISTING_RX_BARCODE_RIGHT { get; set; }
      
        public string EXISTING_RX_DESCRIPTION_RIGHT { get; set; }
    
        public string EXISTING_RX_BASE_CURVE1_RIGHT { get; set; }
  
        public string EXISTING_RX_BASE_CURVE2_RIGHT { get; set; }
       
        public string EXISTING_RX_BASE_CURVE3_RIGHT { get; set; }
   
        public string EXISTING_RX_DIAMETER1_RIGHT { get; set; }
    
        public string EXISTING_RX_DIAMETER2_RIGHT { get; set; }
     
        public string EXISTING_RX_DIAMETER3_RIGHT { get; set; }
      
        /// <summary>
        /// The two sphere powers are independent strings; nothing in the class marks which one
        /// applies when only one is set.
        /// </summary>
        public string EXISTING_RX_POWER_SPHERE1_RIGHT { get; set; }
  
        public string EXISTING_RX_POWER_SPHERE2_RIGHT { get; set; }
      
        public string EXISTING_RX_POWER_CYLINDER_RIGHT { get; set; }
     
        public string EXISTING_RX_POWER_AXIS_RIGHT { get; set; }
      
        public string EXISTING_RX_POWER_ADD_RIGHT { get; set; }
     
        /// <summary>
        /// Here OPTIC_SIZE comes before DNHML, the reverse of the RGP final, so the matching
        /// members are declared in a different order in the two groups.
        /// </summary>
        public string EXISTING_RX_OPTIC_SIZE_RIGHT { get; set; }
      
        public string EXISTING_RX_POWER_DNHML_RIGHT { get; set; }
    
        public string EXISTING_RX_POWER_MONO_DN_RIGHT { get; set; }
   
        /// <summary>
        /// The left side of EXISTING_RX mirrors the right side member for member.
        /// </summary>
        public string EXISTING_RX_BARCODE_LEFT { get; set; }
      
        public string EXISTING_RX_DESCRIPTION_LEFT { get; set; }
     
        public string EXISTING_RX_BASE_CURVE1_LEFT { get; set; }
     
        public string EXISTING_RX_BASE_CURVE2_LEFT { get; set; }
      
        public string EXISTING_RX_BASE_CURVE3_LEFT { get; set; }
      
        public string EXISTING_RX_DIAMETER1_LEFT { get; set; }
      
        public string EXISTING_RX_DIAMETER2_LEFT { get; set; }
      
        public string EXISTING_RX_DIAMETER3_LEFT { get; set; }
        public string EXISTING_RX_POWER_SPHERE1_LEFT { get; set; }

        public string EXISTING_RX_POWER_SPHERE2_LEFT { get; set; }

        public string EXISTING_RX_POWER_CYLINDER_LEFT { get; set; }
      
        public string EXISTING_RX_POWER_AXIS_LEFT { get; set; }
    
        public string EXISTING_RX_POWER_ADD_LEFT { get; set; }
      
        public string EXISTING_RX_OPTIC_SIZE_LEFT { get; set; }
      
        public string EXISTING_RX_POWER_DNHML_LEFT { get; set; }
    
        public string EXISTING_RX_POWER_MONO_DN_LEFT { get; set; }
      
        /// <summary>
        /// EXISTING_RX_SOLUTION and EXISTING_RX_NOTE have no side suffix and cover the whole
        /// existing record.
        /// </summary>
        public string EXISTING_RX_SOLUTION { get; set; }
      
        public string EXISTING_RX_NOTE { get; set; }
      
        /// <summary>
        /// The three wear times are nullable doubles stored independently. Nothing checks their
        /// sign or ties WEARING_TIME_HOURS to WEARING_TIME_DAY and WEARING_TIME_NIGHT, so 10, 8 and
        /// 0 can all be stored together; any consistency is up to the caller.
        /// </summary>
        public Nullable<double> WEARING_TIME_HOURS { get; set; }
    
        public Nullable<double> WEARING_TIME_DAY { get; set; }
     
        public Nullable<double> WEARING_TIME_NIGHT { get; set; }
     
        /// <summary>
        /// WEARING_COMFORT and WEARING_COMMENT have no side suffix and are shared by both sides.
        /// </summary>
        public string WEARING_COMFORT { get; set; }
        public string WEARING_COMMENT { get; set; }
        
        /// <summary>
        /// Each WEARING side keeps separate distance and near VA values, then an OVERREF set with
        /// its own final VA and FIT, then a note. There are no POWER members in this group.
        /// </summary>
        public string WEARING_DISTANCE_VA_RIGHT { get; set; }
     
        public string WEARING_NEAR_VA_RIGHT { get; set; }
    
        public string WEARING_OVERREF_SPHERE_RIGHT { get; set; }
    
        public string WEARING_OVERREF_CYLINDER_RIGHT { get; set; }
     
        public string WEARING_OVERREF_AXIS_RIGHT { get; set; }
      
        public string WEARING_OVERREF_ADD_RIGHT { get; set; }
      
        /// <summary>
        /// WEARING_OVERREF_FINAL_VA is separate from the distance and near VA values above; setting
        /// one leaves the others unchanged.
        /// </summary>
        public string WEARING_OVERREF_FINAL_VA_RIGHT { get; set; }
      
        public string WEARING_OVERREF_FIT_RIGHT { get; set; }
     
        public string WEARING_NOTE_RIGHT { get; set; }
     
        /// <summary>
        /// The left wearing block mirrors the right one member for member.
        /// </summary>
        public string WEARING_DISTANCE_VA_LEFT { get; set; }
      
        public string WEARING_NEAR_VA_LEFT { get; set; }
     
        public string WEARING_OVERREF_SPHERE_LEFT { get; set; }
     
        public string WEARING_OVERREF_CYLINDER_LEFT { get; set; }

        public string WEARING_OVERREF_AXIS_LEFT { get; set; }
     
        public string WEARING_OVERREF_ADD_LEFT { get; set; }
      
        public string WEARING_OVERREF_FINAL_VA_LEFT { get; set; }
     
        public string WEARING_OVERREF_FIT_LEFT { get; set; }
     
        public string WEARING_NOTE_LEFT { get; set; }
    
        /// <summary>
        /// NEW_RX has the same per-side members as EXISTING_RX and the same DOMINANCE flag names,
        /// so the two groups can be copied property by property. It has no SOLUTION or NOTE member
        /// to receive those two values.
        /// </summary>
        public Nullable<bool> NEW_RX_DOMINANCE_RIGHT { get; set; }
 
        public Nullable<bool> NEW_RX_DOMINANCE_LEFT { get; set; }
 
        public string NEW_RX_BARCODE_RIGHT { get; set; }
 
        public string NEW_RX_DESCRIPTION_RIGHT { get; set; }
    
        public string NEW_RX_BASE_CURVE1_RIGHT { get; set; }
     
        public string NEW_RX_BASE_CURVE2_RIGHT { get; set; }
    
        public string NEW_RX_BASE_CURVE3_RIGHT { get; set; }
  
        public string NEW_RX_DIAMETER1_RIGHT { get; set; }
     
        public string NEW_RX_DIAMETER2_RIGHT { get; set; }
     
        public string NEW_RX_DIAMETER3_RIGHT { get; set; }
     
        /// <summary>
        /// As in EXISTING_RX, two sphere powers are kept per side, and either may be null while the
        /// other is set.
        /// </summary>
        public string NEW_RX_POWER_SPHERE1_RIGHT { get; set; }
  
        public string NEW_RX_POWER_SPHERE2_RIGHT { get; set; }

        public string NEW_RX_POWER_CYLINDER_RIGHT { get; set; }
      
        public string NEW_RX_POWER_AXIS_RIGHT { get; set; }
    
        public string NEW_RX_POWER_ADD_RIGHT { get; set; }
       
        public string NEW_RX_OPTIC_SIZE_RIGHT { get; set; }
      
        public string NEW_RX_POWER_DNHML_RIGHT { get; set; }
     
        public string NEW_RX_POWER_MONO_DN_RIGHT { get; set; }
     
        /// <summary>
        /// The left side of NEW_RX mirrors the right side member for member, ending with DNHML and
        /// MONO_DN.
        /// </summary>
        public string NEW_RX_BARCODE_LEFT { get; set; }
    
        public string NEW_RX_DESCRIPTION_LEFT { get; set; }
      
        public string NEW_RX_BASE_CURVE1_LEFT { get; set; }
     
        public string NEW_RX_BASE_CURVE2_LEFT { get; set; }
     
        public string NEW_RX_BASE_CURVE3_LEFT { get; set; }
    
        public string NEW_RX_DIAMETER1_LEFT { get; set; }
    
        public string NEW_RX_DIAMETER2_LEFT { get; set; }
 
        public string NEW_RX_DIAMETER3_LEFT { get; set; }
    
        public string NEW_RX_POWER_SPHERE1_LEFT { get; set; }
      
        public string NEW_RX_POWER_SPHERE2_LEFT { get; set; }
      
        public string NEW_RX_POWER_CYLINDER_LEFT { get; set; }
     
        public string NEW_RX_POWER_AXIS_LEFT { get; set; }
     
        public string NEW_RX_POWER_ADD_LEFT { get; set; }
      
        public string NEW_RX_OPTIC_SIZE_LEFT { get; set; }
      
        public string NEW_RX_POWER_DNHML_LEFT { get; set; }
     
        /// <summary>
        /// This is the last member. No group is a separate type that could be reused, so adding a
        /// group means adding a new set of properties to this class.
        /// </summary>
        public string NEW_RX_POWER_MONO_DN_LEFT { get; set; }
    }
}
