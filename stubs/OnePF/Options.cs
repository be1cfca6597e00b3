// Stand-in for the OpenIAB billing plugin's Options (settings given to OpenIAB.init).
namespace OnePF
{
    public class Options
    {
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
    }
}
