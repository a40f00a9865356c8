#pragma warning disable 1591

namespace MobileID
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues()
		{
			global::MU.Resource.Id.btnCancel = global::MobileID.Resource.Id.btnCancel;
			global::MU.Resource.Id.btnUpdate = global::MobileID.Resource.Id.btnUpdate;
			global::MU.Resource.Id.infoLayout = global::MobileID.Resource.Id.infoLayout;
			global::MU.Resource.Id.pbProgressBar = global::MobileID.Resource.Id.pbProgressBar;
			global::MU.Resource.Id.txtInstructions = global::MobileID.Resource.Id.txtInstructions;
			global::MU.Resource.Id.txtProgress = global::MobileID.Resource.Id.txtProgress;
			global::MU.Resource.Layout.activity_prompt_user = global::MobileID.Resource.Layout.activity_prompt_user;
			global::MU.Resource.String.app_name = global::MobileID.Resource.String.app_name;
			global::MU.Resource.String.promptuser_cancel = global::MobileID.Resource.String.promptuser_cancel;
			global::MU.Resource.String.promptuser_instructions = global::MobileID.Resource.String.promptuser_instructions;
			global::MU.Resource.String.promptuser_update = global::MobileID.Resource.String.promptuser_update;
			global::MU.Resource.Style.AppTheme = global::MobileID.Resource.Style.AppTheme;
		}

		public partial class Attribute
		{

			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}
		
		public partial class Color
		{
			
			// aapt resource value: 0x7f070011
			public const int black = 2131165201;
			
			// aapt resource value: 0x7f070005
			public const int dataheadercolor = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int imageheadercolor = 2131165190;
			
			// aapt resource value: 0x7f070008
			public const int lightergray = 2131165192;
			
			// aapt resource value: 0x7f070007
			public const int lineseparatorcolor = 2131165191;
			
			// aapt resource value: 0x7f070000
			public const int mobileidlistview = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int mobileidlistviewcolheader = 2131165185;
			
			// aapt resource value: 0x7f070003
			public const int mobileidlistviewdetail = 2131165187;
			
			// aapt resource value: 0x7f070002
			public const int mobileidlistviewtitle = 2131165186;
			
			// aapt resource value: 0x7f070004
			public const int mobileidstatus = 2131165188;
			
			// aapt resource value: 0x7f07000a
			public const int riscgreen = 2131165194;
			
			// aapt resource value: 0x7f07000d
			public const int risclightgreen = 2131165197;
			
			// aapt resource value: 0x7f07000c
			public const int risclightred = 2131165196;
			
			// aapt resource value: 0x7f07000e
			public const int risclightyellow = 2131165198;
			
			// aapt resource value: 0x7f070009
			public const int riscred = 2131165193;
			
			// aapt resource value: 0x7f07000b
			public const int riscyellow = 2131165195;
			
			// aapt resource value: 0x7f07000f
			public const int textlink = 2131165199;
			
			// aapt resource value: 0x7f070010
			public const int white = 2131165200;
			
			// aapt resource value: 0x7f070012
			public const int border = 2131165202;
			
			// aapt resource value: 0x7f070013
			public const int br_name_evenrow = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int ei_hit = 2131165204;
			
			// aapt resource value: 0x7f070015
			public const int ei_nohit = 2131165205;
			
			// aapt resource value: 0x7f070016
			public const int ei_possible = 2131165206;
			
			// aapt resource value: 0x7f070017
			public const int sep_color = 2131165207;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int bell = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int border = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int defaultphoto = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int ic_launcher = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int Icon = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int next = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int passwordpeek = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int previous = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int vmwcaptured = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int vmwfpneeded = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int vmwhit = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int vmwloginerror = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int vmwloginsuccess = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int vmwnohit = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int NoPhoto = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int exclamation = 2130837519;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f09005d
			public const int action_captureassociation = 2131296349;
			
			// aapt resource value: 0x7f090059
			public const int action_changepassword = 2131296345;
			
			// aapt resource value: 0x7f09005a
			public const int action_checkurl = 2131296346;
			
			// aapt resource value: 0x7f090057
			public const int action_deviceinfo = 2131296343;
			
			// aapt resource value: 0x7f09006a
			public const int action_font_larger = 2131296362;
			
			// aapt resource value: 0x7f090069
			public const int action_font_smaller = 2131296361;
			
			// aapt resource value: 0x7f090065
			public const int action_fpcaptureautonext = 2131296357;
			
			// aapt resource value: 0x7f090066
			public const int action_fpcapturebeep = 2131296358;
			
			// aapt resource value: 0x7f090067
			public const int action_fpcapturenfiqscore = 2131296359;
			
			// aapt resource value: 0x7f090068
			public const int action_fpcapturevibrate = 2131296360;
			
			// aapt resource value: 0x7f090055
			public const int action_recordinfo = 2131296341;
			
			// aapt resource value: 0x7f090054
			public const int action_refresh = 2131296340;
			
			// aapt resource value: 0x7f09005e
			public const int action_responsebeep = 2131296350;
			
			// aapt resource value: 0x7f09005f
			public const int action_responsevibrate = 2131296351;
			
			// aapt resource value: 0x7f090061
			public const int action_resubmit = 2131296353;
			
			// aapt resource value: 0x7f090062
			public const int action_review = 2131296354;
			
			// aapt resource value: 0x7f09005b
			public const int action_rfp = 2131296347;
			
			// aapt resource value: 0x7f090058
			public const int action_testscanner = 2131296344;
			
			// aapt resource value: 0x7f090060
			public const int action_timinginfo = 2131296352;
			
			// aapt resource value: 0x7f09005c
			public const int action_transactionretention = 2131296348;
			
			// aapt resource value: 0x7f090063
			public const int action_viewerrmsgs = 2131296355;
			
			// aapt resource value: 0x7f090056
			public const int action_viewprints = 2131296342;
			
			// aapt resource value: 0x7f090064
			public const int action_viewprobe = 2131296356;
			
			// aapt resource value: 0x7f090004
			public const int btnCancel = 2131296260;
			
			// aapt resource value: 0x7f090042
			public const int btnCapture = 2131296322;
			
			// aapt resource value: 0x7f09004f
			public const int btnCaptureOneFP = 2131296335;
			
			// aapt resource value: 0x7f090050
			public const int btnCaptureOneFR = 2131296336;
			
			// aapt resource value: 0x7f090033
			public const int btnEnrollFinger = 2131296307;
			
			// aapt resource value: 0x7f090035
			public const int btnNO = 2131296309;
			
			// aapt resource value: 0x7f090005
			public const int btnOK = 2131296261;
			
			// aapt resource value: 0x7f09002e
			public const int btnSignIn = 2131296302;
			
			// aapt resource value: 0x7f09000e
			public const int btnSubmitData = 2131296270;
			
			// aapt resource value: 0x7f09003c
			public const int btnUpdate = 2131296316;
			
			// aapt resource value: 0x7f090034
			public const int btnYES = 2131296308;
			
			// aapt resource value: 0x7f090003
			public const int chkCapturePhoto = 2131296259;
			
			// aapt resource value: 0x7f090053
			public const int contentFrame = 2131296339;
			
			// aapt resource value: 0x7f090012
			public const int imgAssociationPhoto = 2131296274;
			
			// aapt resource value: 0x7f090048
			public const int imgFP1 = 2131296328;
			
			// aapt resource value: 0x7f09004a
			public const int imgFP2 = 2131296330;
			
			// aapt resource value: 0x7f090031
			public const int imgFinger = 2131296305;
			
			// aapt resource value: 0x7f09001b
			public const int imgHitPhoto = 2131296283;
			
			// aapt resource value: 0x7f090010
			public const int imgImage = 2131296272;
			
			// aapt resource value: 0x7f090021
			public const int imgNext = 2131296289;
			
			// aapt resource value: 0x7f09002c
			public const int imgPasswordPeek = 2131296300;
			
			// aapt resource value: 0x7f09001e
			public const int imgPrev = 2131296286;
			
			// aapt resource value: 0x7f090044
			public const int imgPreview = 2131296324;
			
			// aapt resource value: 0x7f09000f
			public const int infoLayout = 2131296271;
			
			// aapt resource value: 0x7f09004c
			public const int layoutColHeader = 2131296332;
			
			// aapt resource value: 0x7f09004b
			public const int layoutRow = 2131296331;
			
			// aapt resource value: 0x7f090038
			public const int layout_form = 2131296312;
			
			// aapt resource value: 0x7f090036
			public const int layout_status = 2131296310;
			
			// aapt resource value: 0x7f090016
			public const int lblAssociationInformation = 2131296278;
			
			// aapt resource value: 0x7f090011
			public const int lblAssociationPhoto = 2131296273;
			
			// aapt resource value: 0x7f090026
			public const int lblMessage = 2131296294;
			
			// aapt resource value: 0x7f09001a
			public const int lblMugshotPhoto = 2131296282;
			
			// aapt resource value: 0x7f090015
			public const int llAssociationInformation = 2131296277;
			
			// aapt resource value: 0x7f09001d
			public const int llDataControl = 2131296285;
			
			// aapt resource value: 0x7f090029
			public const int login_form = 2131296297;
			
			// aapt resource value: 0x7f090027
			public const int login_status = 2131296295;
			
			// aapt resource value: 0x7f090028
			public const int login_status_message = 2131296296;
			
			// aapt resource value: 0x7f090051
			public const int pbProgress = 2131296337;
			
			// aapt resource value: 0x7f09001f
			public const int pbProgressBar = 2131296287;
			
			// aapt resource value: 0x7f09002f
			public const int picLayout = 2131296303;
			
			// aapt resource value: 0x7f090030
			public const int picLayoutSub = 2131296304;
			
			// aapt resource value: 0x7f090023
			public const int spinDeviceType = 2131296291;
			
			// aapt resource value: 0x7f090024
			public const int spinFRReason = 2131296292;
			
			// aapt resource value: 0x7f090043
			public const int spinFinger = 2131296323;
			
			// aapt resource value: 0x7f090041
			public const int spinRFP = 2131296321;
			
			// aapt resource value: 0x7f09003e
			public const int spinRetention = 2131296318;
			
			// aapt resource value: 0x7f09003f
			public const int spinReviewStatus = 2131296319;
			
			// aapt resource value: 0x7f090022
			public const int spinURLDef = 2131296290;
			
			// aapt resource value: 0x7f090037
			public const int status_message = 2131296311;
			
			// aapt resource value: 0x7f09001c
			public const int svScrollView = 2131296284;
			
			// aapt resource value: 0x7f090018
			public const int txtAssociationNameDescription = 2131296280;
			
			// aapt resource value: 0x7f090017
			public const int txtAssociationNameGiven = 2131296279;
			
			// aapt resource value: 0x7f090040
			public const int txtComment = 2131296320;
			
			// aapt resource value: 0x7f090019
			public const int txtDatePrinted = 2131296281;
			
			// aapt resource value: 0x7f090002
			public const int txtDescription = 2131296258;
			
			// aapt resource value: 0x7f09000c
			public const int txtDeviceInfoAppVersion = 2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int txtDeviceInfoURL = 2131296269;
			
			// aapt resource value: 0x7f090032
			public const int txtFinger = 2131296306;
			
			// aapt resource value: 0x7f090047
			public const int txtFinger1 = 2131296327;
			
			// aapt resource value: 0x7f090049
			public const int txtFinger2 = 2131296329;
			
			// aapt resource value: 0x7f090020
			public const int txtHitCount = 2131296288;
			
			// aapt resource value: 0x7f090000
			public const int txtInstructions = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int txtMoniker = 2131296257;
			
			// aapt resource value: 0x7f090013
			public const int txtName = 2131296275;
			
			// aapt resource value: 0x7f09003a
			public const int txtNewPassword = 2131296314;
			
			// aapt resource value: 0x7f09003b
			public const int txtNewPasswordConfirm = 2131296315;
			
			// aapt resource value: 0x7f090039
			public const int txtOldPassword = 2131296313;
			
			// aapt resource value: 0x7f090025
			public const int txtOther = 2131296293;
			
			// aapt resource value: 0x7f09002b
			public const int txtPassword = 2131296299;
			
			// aapt resource value: 0x7f09002d
			public const int txtPasswordPeek = 2131296301;
			
			// aapt resource value: 0x7f090007
			public const int txtPhoneMachineName = 2131296263;
			
			// aapt resource value: 0x7f090009
			public const int txtPhoneSIM = 2131296265;
			
			// aapt resource value: 0x7f090008
			public const int txtPhoneSerialNumber = 2131296264;
			
			// aapt resource value: 0x7f09003d
			public const int txtProgress = 2131296317;
			
			// aapt resource value: 0x7f09004d
			public const int txtRFP = 2131296333;
			
			// aapt resource value: 0x7f09004e
			public const int txtRFPPrompt = 2131296334;
			
			// aapt resource value: 0x7f09000b
			public const int txtScannerSDK = 2131296267;
			
			// aapt resource value: 0x7f09000a
			public const int txtScannerSerialNumber = 2131296266;
			
			// aapt resource value: 0x7f090014
			public const int txtScore = 2131296276;
			
			// aapt resource value: 0x7f090045
			public const int txtShellNum = 2131296325;
			
			// aapt resource value: 0x7f090052
			public const int txtStatusMessage = 2131296338;
			
			// aapt resource value: 0x7f090046
			public const int txtTextBlob = 2131296326;
			
			// aapt resource value: 0x7f090006
			public const int txtURL = 2131296262;
			
			// aapt resource value: 0x7f09002a
			public const int txtUsername = 2131296298;
			
			// aapt resource value: 0x7f09006b
			public const int DialogButtonCancel = 2131296363;
			
			// aapt resource value: 0x7f09006c
			public const int DialogButtonOK = 2131296364;
			
			// aapt resource value: 0x7f09006d
			public const int TextView09 = 2131296365;
			
			// aapt resource value: 0x7f09006e
			public const int imageViewShow = 2131296366;
			
			// aapt resource value: 0x7f09006f
			public const int layoutColHeaders = 2131296367;
			
			// aapt resource value: 0x7f090070
			public const int lblHitPhoto = 2131296368;
			
			// aapt resource value: 0x7f090071
			public const int menuRefresh = 2131296369;
			
			// aapt resource value: 0x7f090072
			public const int menuTimesClicked = 2131296370;
			
			// aapt resource value: 0x7f090073
			public const int menuViewAllPhotos = 2131296371;
			
			// aapt resource value: 0x7f090074
			public const int mniCaptureAssociation = 2131296372;
			
			// aapt resource value: 0x7f090075
			public const int mniChangeURL = 2131296373;
			
			// aapt resource value: 0x7f090076
			public const int mniDeviceInfo = 2131296374;
			
			// aapt resource value: 0x7f090077
			public const int mniPasswordChange = 2131296375;
			
			// aapt resource value: 0x7f090078
			public const int mniRFP = 2131296376;
			
			// aapt resource value: 0x7f090079
			public const int mniResponseBeep = 2131296377;
			
			// aapt resource value: 0x7f09007a
			public const int mniResponseVibrate = 2131296378;
			
			// aapt resource value: 0x7f09007b
			public const int mniRetention = 2131296379;
			
			// aapt resource value: 0x7f09007c
			public const int mniTestScanner = 2131296380;
			
			// aapt resource value: 0x7f09007d
			public const int mnuDeviceInfo = 2131296381;
			
			// aapt resource value: 0x7f09007e
			public const int mnuInfo = 2131296382;
			
			// aapt resource value: 0x7f09007f
			public const int mnuReview = 2131296383;
			
			// aapt resource value: 0x7f090080
			public const int mnuTestScanner = 2131296384;
			
			// aapt resource value: 0x7f090081
			public const int mnuTransactionError = 2131296385;
			
			// aapt resource value: 0x7f090082
			public const int mnuTransactionResend = 2131296386;
			
			// aapt resource value: 0x7f090083
			public const int mnuView = 2131296387;
			
			// aapt resource value: 0x7f090084
			public const int mnuViewPrints = 2131296388;
			
			// aapt resource value: 0x7f090085
			public const int progressring = 2131296389;
			
			// aapt resource value: 0x7f090086
			public const int tag_textblob = 2131296390;
			
			// aapt resource value: 0x7f090087
			public const int tag_title = 2131296391;
			
			// aapt resource value: 0x7f090088
			public const int txtAssociationDescription = 2131296392;
			
			// aapt resource value: 0x7f090089
			public const int txtPrint1 = 2131296393;
			
			// aapt resource value: 0x7f09008a
			public const int txtPrint2 = 2131296394;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int activity_association = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int activity_check_url = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int activity_device_info = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int activity_display_image = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int activity_display_record = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int activity_first_url = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int activity_fr_reason = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int activity_fr_user_acknowledgement = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int activity_login = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int activity_password_expire_warning = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int activity_pasword_change = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int activity_prompt_user = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int activity_retention = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int activity_review = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int activity_rfp = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int activity_scanner_capture_ib = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int activity_shell_num = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int activity_text_blob = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int activity_view_prints = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int dropdown_item = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int list_item_mobileid = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int Main = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int zxingscanneractivitylayout = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int zxingscannerfragmentlayout = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int activity_displayrecord = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int frackdialog = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int layout_displayImage = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int main = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int passwordattemptsdialog = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int viewprints = 2130903069;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class Menu
		{
			// aapt resource value: 0x7f080000
			public const int menu_display_record = 2131230720;

			// aapt resource value: 0x7f080001
			public const int menu_login = 2131230721;

			// aapt resource value: 0x7f080002
			public const int menu_main = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int menu_maincontext = 2131230723;

			// aapt resource value: 0x7f080004
			public const int menu_scanner_capture_ib = 2131230724;

			// aapt resource value: 0x7f080005
			public const int menu_text_blob = 2131230725;

			// aapt resource value: 0x7f080006
			public const int action_displayrecord = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int login = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int main = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int main_contextmenu = 2131230729;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Menu()
			{
			}

		}

		public partial class String
		{
			
			// aapt resource value: 0x7f050005
			public const int ApplicationName = 2131034117;
			
			// aapt resource value: 0x7f050004
			public const int Hello = 2131034116;
			
			// aapt resource value: 0x7f05002e
			public const int TAG_TEXTBLOB = 2131034158;
			
			// aapt resource value: 0x7f05002d
			public const int TAG_TITLE = 2131034157;
			
			// aapt resource value: 0x7f050000
			public const int app_name = 2131034112;
			
			// aapt resource value: 0x7f050053
			public const int association_capturephoto = 2131034195;
			
			// aapt resource value: 0x7f050052
			public const int association_description = 2131034194;
			
			// aapt resource value: 0x7f050050
			public const int association_instructions = 2131034192;
			
			// aapt resource value: 0x7f050051
			public const int association_moniker = 2131034193;
			
			// aapt resource value: 0x7f050007
			public const int cancel = 2131034119;
			
			// aapt resource value: 0x7f050055
			public const int capturephotoapprove_imageview = 2131034197;
			
			// aapt resource value: 0x7f050054
			public const int capturephotopreview_imagedesc = 2131034196;
			
			// aapt resource value: 0x7f05004d
			public const int changepassword_newpassword = 2131034189;
			
			// aapt resource value: 0x7f05004e
			public const int changepassword_newpasswordconfirm = 2131034190;
			
			// aapt resource value: 0x7f05004c
			public const int changepassword_oldpassword = 2131034188;
			
			// aapt resource value: 0x7f05004f
			public const int changepassword_progress = 2131034191;
			
			// aapt resource value: 0x7f05004b
			public const int changepassword_username = 2131034187;
			
			// aapt resource value: 0x7f05003a
			public const int checkurl_url = 2131034170;
			
			// aapt resource value: 0x7f050036
			public const int deviceinfo_appversion = 2131034166;
			
			// aapt resource value: 0x7f050031
			public const int deviceinfo_phonemachinename = 2131034161;
			
			// aapt resource value: 0x7f050032
			public const int deviceinfo_phoneserialnumber = 2131034162;
			
			// aapt resource value: 0x7f050033
			public const int deviceinfo_phonesim = 2131034163;
			
			// aapt resource value: 0x7f050035
			public const int deviceinfo_scannersdk = 2131034165;
			
			// aapt resource value: 0x7f050034
			public const int deviceinfo_scannerserialnumber = 2131034164;
			
			// aapt resource value: 0x7f050038
			public const int deviceinfo_submitdata = 2131034168;
			
			// aapt resource value: 0x7f050037
			public const int deviceinfo_url = 2131034167;
			
			// aapt resource value: 0x7f050072
			public const int displayimage_imagedesc = 2131034226;
			
			// aapt resource value: 0x7f050070
			public const int displayprints_print1 = 2131034224;
			
			// aapt resource value: 0x7f050071
			public const int displayprints_print2 = 2131034225;
			
			// aapt resource value: 0x7f05006f
			public const int displayprints_printlabel = 2131034223;
			
			// aapt resource value: 0x7f05006d
			public const int displayrecord_associationdescription = 2131034221;
			
			// aapt resource value: 0x7f05006b
			public const int displayrecord_associationinformation = 2131034219;
			
			// aapt resource value: 0x7f05006c
			public const int displayrecord_associationnamegiven = 2131034220;
			
			// aapt resource value: 0x7f05006a
			public const int displayrecord_associationphoto = 2131034218;
			
			// aapt resource value: 0x7f050066
			public const int displayrecord_dateprinted = 2131034214;
			
			// aapt resource value: 0x7f050063
			public const int displayrecord_hitcount = 2131034211;
			
			// aapt resource value: 0x7f05006e
			public const int displayrecord_hitphoto = 2131034222;
			
			// aapt resource value: 0x7f050064
			public const int displayrecord_name = 2131034212;
			
			// aapt resource value: 0x7f050061
			public const int displayrecord_next = 2131034209;
			
			// aapt resource value: 0x7f050062
			public const int displayrecord_prev = 2131034210;
			
			// aapt resource value: 0x7f050068
			public const int displayrecord_recordinfo = 2131034216;
			
			// aapt resource value: 0x7f050067
			public const int displayrecord_refresh = 2131034215;
			
			// aapt resource value: 0x7f050065
			public const int displayrecord_score = 2131034213;
			
			// aapt resource value: 0x7f050069
			public const int displayrecord_viewprints = 2131034217;
			
			// aapt resource value: 0x7f050010
			public const int finger_leftindex = 2131034128;
			
			// aapt resource value: 0x7f050013
			public const int finger_leftlittle = 2131034131;
			
			// aapt resource value: 0x7f050011
			public const int finger_leftmiddle = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int finger_leftring = 2131034130;
			
			// aapt resource value: 0x7f05000f
			public const int finger_leftthumb = 2131034127;
			
			// aapt resource value: 0x7f05000b
			public const int finger_rightindex = 2131034123;
			
			// aapt resource value: 0x7f05000e
			public const int finger_rightlittle = 2131034126;
			
			// aapt resource value: 0x7f05000c
			public const int finger_rightmiddle = 2131034124;
			
			// aapt resource value: 0x7f05000d
			public const int finger_rightring = 2131034125;
			
			// aapt resource value: 0x7f05000a
			public const int finger_rightthumb = 2131034122;
			
			// aapt resource value: 0x7f05003c
			public const int firsturl_devicetype = 2131034172;
			
			// aapt resource value: 0x7f05003b
			public const int firsturl_url = 2131034171;
			
			// aapt resource value: 0x7f050040
			public const int frreason_other = 2131034176;
			
			// aapt resource value: 0x7f05003f
			public const int frreason_select = 2131034175;
			
			// aapt resource value: 0x7f050030
			public const int listitem_detail = 2131034160;
			
			// aapt resource value: 0x7f05002f
			public const int listitem_title = 2131034159;
			
			// aapt resource value: 0x7f050046
			public const int login_capture = 2131034182;
			
			// aapt resource value: 0x7f05004a
			public const int login_enrollfinger = 2131034186;
			
			// aapt resource value: 0x7f050049
			public const int login_instr = 2131034185;
			
			// aapt resource value: 0x7f050048
			public const int login_itemdesc = 2131034184;
			
			// aapt resource value: 0x7f050044
			public const int login_password = 2131034180;
			
			// aapt resource value: 0x7f050047
			public const int login_progress = 2131034183;
			
			// aapt resource value: 0x7f050045
			public const int login_signin = 2131034181;
			
			// aapt resource value: 0x7f050043
			public const int login_username = 2131034179;
			
			// aapt resource value: 0x7f050027
			public const int main_captureassociation = 2131034151;
			
			// aapt resource value: 0x7f050015
			public const int main_captureonefp = 2131034133;
			
			// aapt resource value: 0x7f050016
			public const int main_captureonefr = 2131034134;
			
			// aapt resource value: 0x7f05002c
			public const int main_cellstrength = 2131034156;
			
			// aapt resource value: 0x7f050024
			public const int main_changepassword = 2131034148;
			
			// aapt resource value: 0x7f050023
			public const int main_checkurl = 2131034147;
			
			// aapt resource value: 0x7f050019
			public const int main_coldate = 2131034137;
			
			// aapt resource value: 0x7f050018
			public const int main_colname = 2131034136;
			
			// aapt resource value: 0x7f050017
			public const int main_colstatus = 2131034135;
			
			// aapt resource value: 0x7f050025
			public const int main_deviceinfo = 2131034149;
			
			// aapt resource value: 0x7f05002b
			public const int main_errmsgs = 2131034155;
			
			// aapt resource value: 0x7f05002a
			public const int main_fingers = 2131034154;
			
			// aapt resource value: 0x7f05001f
			public const int main_reason = 2131034143;
			
			// aapt resource value: 0x7f050028
			public const int main_responsebeep = 2131034152;
			
			// aapt resource value: 0x7f050029
			public const int main_responsevibrate = 2131034153;
			
			// aapt resource value: 0x7f05001a
			public const int main_resubmit = 2131034138;
			
			// aapt resource value: 0x7f05001b
			public const int main_review = 2131034139;
			
			// aapt resource value: 0x7f05001e
			public const int main_rfp = 2131034142;
			
			// aapt resource value: 0x7f05001d
			public const int main_rfpshort = 2131034141;
			
			// aapt resource value: 0x7f050026
			public const int main_testscanner = 2131034150;
			
			// aapt resource value: 0x7f050020
			public const int main_timinginfo = 2131034144;
			
			// aapt resource value: 0x7f05001c
			public const int main_transactionretention = 2131034140;
			
			// aapt resource value: 0x7f050014
			public const int main_transactions = 2131034132;
			
			// aapt resource value: 0x7f050021
			public const int main_viewprints = 2131034145;
			
			// aapt resource value: 0x7f050022
			public const int main_viewprobe = 2131034146;
			
			// aapt resource value: 0x7f050009
			public const int no = 2131034121;
			
			// aapt resource value: 0x7f050006
			public const int ok = 2131034118;
			
			// aapt resource value: 0x7f050003
			public const int promptuser_cancel = 2131034115;
			
			// aapt resource value: 0x7f050001
			public const int promptuser_instructions = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int promptuser_update = 2131034114;
			
			// aapt resource value: 0x7f05003d
			public const int retention_instructions = 2131034173;
			
			// aapt resource value: 0x7f050042
			public const int review_comment = 2131034178;
			
			// aapt resource value: 0x7f050041
			public const int review_instructions = 2131034177;
			
			// aapt resource value: 0x7f05003e
			public const int rfp_instructions = 2131034174;
			
			// aapt resource value: 0x7f050056
			public const int scannercaptureib_capture = 2131034198;
			
			// aapt resource value: 0x7f05005d
			public const int scannercaptureib_choose_hand = 2131034205;
			
			// aapt resource value: 0x7f05005b
			public const int scannercaptureib_fpcaptureautonext = 2131034203;
			
			// aapt resource value: 0x7f050058
			public const int scannercaptureib_fpcapturebeep = 2131034200;
			
			// aapt resource value: 0x7f050059
			public const int scannercaptureib_fpcapturenfiqscore = 2131034201;
			
			// aapt resource value: 0x7f05005a
			public const int scannercaptureib_fpcapturevibrate = 2131034202;
			
			// aapt resource value: 0x7f05005f
			public const int scannercaptureib_lefthand = 2131034207;
			
			// aapt resource value: 0x7f050060
			public const int scannercaptureib_preview_image = 2131034208;
			
			// aapt resource value: 0x7f050057
			public const int scannercaptureib_previewimage = 2131034199;
			
			// aapt resource value: 0x7f05005c
			public const int scannercaptureib_recapture = 2131034204;
			
			// aapt resource value: 0x7f05005e
			public const int scannercaptureib_righthand = 2131034206;
			
			// aapt resource value: 0x7f050039
			public const int shellnum_prompt = 2131034169;
			
			// aapt resource value: 0x7f050074
			public const int textblob_font_larger = 2131034228;
			
			// aapt resource value: 0x7f050073
			public const int textblob_font_smaller = 2131034227;
			
			// aapt resource value: 0x7f050008
			public const int yes = 2131034120;
			
			// aapt resource value: 0x7f050075
			public const int FPAppTitle = 2131034229;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f060000
			public const int AppTheme = 2131099648;
			
			// aapt resource value: 0x7f060002
			public const int DividerHorizontal = 2131099650;
			
			// aapt resource value: 0x7f060003
			public const int DividerVertical = 2131099651;
			
			// aapt resource value: 0x7f060001
			public const int TabStyle = 2131099649;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f040000
			public const int file_paths = 2130968576;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
