/*
 * Holds a name, a Tools.Flags value and a byte class flag, all filled by the constructor; ToString
 * returns only the name.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MedianRSU {
  public class iTypeSettings {
    public string name;
    public Tools.Flags flag;
    public byte classflag;
    
    public iTypeSettings(string name, Tools.Flags flag, byte classflag) {
      this.name = name;
      this.flag = flag;
      this.classflag = classflag;
    }
    public override string ToString() {
      return name;
    }
  }
}
