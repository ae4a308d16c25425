namespace GARSATEC {
public class 标签:System.Windows.Forms.Label{} public class 数据显示器:System.Windows.Forms.TextBox{} public class 按钮:System.Windows.Forms.Button{} public class 图片:System.Windows.Forms.PictureBox{}
public class UserPwdEdit:System.Drawing.Design.UITypeEditor{} public class StringText:System.Drawing.Design.UITypeEditor{} public class ConfigSet:System.Drawing.Design.UITypeEditor{}
}
