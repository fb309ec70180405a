/*
 * Entity mapped to the DBEdit table that records which user made a database edit and when, with an
 * unmapped Name for display.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Business;

namespace Sydevan.Asms2
{
  /// <summary>
  /// Creator and TimeStamp of a database Edit
  /// </summary>
  [Serializable]
  [Table("DBEdit")]
  public abstract class DBEdit : BusinessEntity
  {
    [Display(Name = "resx:id")]
    public virtual int Id { get; set; }

    [Display( Name = "resx:userId" )]
    public virtual string UserId {get; set; }

    private string m_Name;
    [NotMapped]
    public string Name {
      set { m_Name = value;  }
      // Unless a name was set, shows the user id, a slash and the timestamp in yyyy-MM-dd
      // HH:mm:ss.fff form, including milliseconds.
      get { return m_Name != null ? m_Name : UserId + "/" + TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"); }
    }

    [Display(Name = "resx:timeStamp")]
    public virtual DateTime TimeStamp {get; set; }
  }
}
