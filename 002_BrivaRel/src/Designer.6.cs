namespace BrivaRel
{
    public partial class Designer
    {
    }
}
