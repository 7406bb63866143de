<%@ Page Language="C#" %>
<%@ Register TagPrefix="rlx" Namespace="Renlevex.WebControls" Assembly="Renlevex.WebControls" %>
<script runat="server">
	private void Picker_ValueChanged(object sender, Renlevex.WebControls.DateTimePicker.ValueChangedEventArgs e)
	{
		Changes.Text = "Previous value: " + (e.HasPreviousValue ? e.PreviousValue.ToString("dd MMM yyyy hh:mm tt") : "none")
			+ "; new value: " + (e.HasNewValue ? e.NewValue.ToString("dd MMM yyyy hh:mm tt") : "none");
	}
</script>
<html>
<head><title>DateTimePicker example</title></head>
<body>
	<form runat="server">
		<rlx:DateTimePicker id="Picker" runat="server" DisplayFormat="dd/MMM/yyyy hh:mm tt" OnValueChanged="Picker_ValueChanged" />
		<asp:Button id="Submit" runat="server" Text="Submit" />
		<p><asp:Label id="Changes" runat="server" /></p>
	</form>
</body>
</html>
