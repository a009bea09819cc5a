/*
 * Button for one Live2D Q&A question: InitQuestion fills and sizes the label, SetQuestionType and
 * SetQuestionIndex set bullet, colour and number, and SubQOpen and SubQClose forward open and
 * close messages from a main question or fade a sub-question out. Missing references are looked up
 * by child path ("Label", "Quota", "Num") on first use.
 */
using UnityEngine;

public class L2DQnAButton : SimpleButton 
{
    public UIWidget widget;
    public ReturnJSONData.Live2DQuestion.QuestionDetails questionData;
    public UISprite selectionSprite;
    public TypewriterEffect writerEffect;
    public UISprite quota;
    public UILabel questionIndex;
    public UISprite numBG;
    public int qIndex = 0;
    
    public bool isMain = false;
    public bool isMainSelect = false;
    public bool isOpen = false;

    public GameObject subQ;                                                                 //서브 질문 : 방문이 2회 이상이면 나타납니다.
    
    public void InitQuestion(ReturnJSONData.Live2DQuestion.QuestionDetails data)
    {
        questionData = data;

        if (uiLabel == null)
        {
            uiLabel = ExtendTransform.PathComponent<UILabel>(this.transform, new string[] { "Label" });
        }
        
        uiLabel.text = data.question.TrimEnd('\n');                                         //질문 텍스트 입력
        // The label must be processed with height resizing before LineCount can report how many
        // lines the text wraps to.
        uiLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        uiLabel.ProcessText();
        
        int lineCount = ExtendUILabel.LineCount(uiLabel);


        // Offsets of 16 per line make the label 32 px tall per line, centred vertically; 3 lines
        // give -48 to +48. The widget then takes the label's height so the list layout fits.
        uiLabel.bottomAnchor.Set(0.5f, 16 * lineCount);
        uiLabel.topAnchor.Set(0.5f, -16 * lineCount);
        uiLabel.UpdateAnchors();

        
        widget.height = (int)uiLabel.localSize.y;
    }

    public void SetQuestionType(int type)
    {
        if (quota == null)
        {
            quota = ExtendTransform.PathComponent<UISprite>(this.transform, new string[] { "Quota" });
        }
        
        if (quota == null) return;

        switch (type)
        {
            case (int)(L2DQnATitle.categoryType.important):                             //공지사항 종류 1
                quota.spriteName = "bullet_Y2";
                if (uiLabel != null)
                {
                    uiLabel.color = new Color32(201, 164, 246, 255);
                }
                if (questionIndex != null)
                {
                    questionIndex.color = uiLabel.color;
                }

                // Important questions lose every L2DQnATitle component beneath them, inactive
                // children included.
                L2DQnATitle[] qnatitle = this.GetComponentsInChildren<L2DQnATitle>(true);
                foreach (L2DQnATitle q in qnatitle)
                {
                    Destroy(q);
                }
                break;
            default:                                                                    //다른거
                quota.spriteName = "bullet_B2";
                
                if (uiLabel != null)
                {
                    uiLabel.color = Color.white;
                }

                if (questionIndex != null)
                {
                    questionIndex.color = Color.white;
                }
                break;
        }
    }

    public void SetQuestionIndex(int index, bool rome = false)
    {
        if (questionIndex == null)
        {
            questionIndex = ExtendTransform.PathComponent<UILabel>(this.transform, new string[] { "Num" });
        }

        if (questionIndex == null) return;

        qIndex = index;

        // Places the number in a 40 by 32 box to the left of the anchor target's top-left corner.
        questionIndex.leftAnchor.Set(0, -40f);
        questionIndex.rightAnchor.Set(0, 0f);
        questionIndex.bottomAnchor.Set(1, -32f);
        questionIndex.topAnchor.Set(1, 0);

        // The index is zero-based and shown one-based: index 2 shows "3.", or in Roman mode a
        // lower-case numeral in a larger font set 2 px lower.
        if (rome)
        {
            questionIndex.fontSize = 20;
            questionIndex.text = (index + 1).ToRoman().ToLower();
            questionIndex.bottomAnchor.Set(1, -34f);
            questionIndex.topAnchor.Set(1, -2);
        }
        else
        {
            questionIndex.text = (index + 1).ToString() + ".";
        }
    }

    public void SetSelect(bool isSelected)
    {
        if(isSelected)
        {
            selectionSprite.gameObject.SetActive(true);
        }
        else
        {
            selectionSprite.gameObject.SetActive(false);
        }
    }

    public void SubQOpen()                                                      //sub Question을 엽니다. (중단)
    {
        // These flags are set on every call; only a main question with subQ assigned forwards the
        // open message.
        isMainSelect = true;
        isOpen = true;
        if(isMain && subQ != null)
        {
            if (uiLabel != null)
            {
                uiLabel.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
            }
            if (quota != null)
            {
                quota.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
            }
            if (questionIndex != null)
            {
                questionIndex.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void SubQClose()                                                     //SubQ가 이미 열려 있을 때에 다른 메인 질문을 선택하면 SubQ을 닫습니다.
    {
        if(isMain && subQ != null)                                              //Main 질문에서, 지워짐.
        {
            if (uiLabel != null)
            {
                uiLabel.SendMessage("SubQClose", SendMessageOptions.DontRequireReceiver);
            }
            if (quota != null)
            {
                quota.SendMessage("SubQClose", SendMessageOptions.DontRequireReceiver);
            }
            if (questionIndex != null)
            {
                questionIndex.SendMessage("SubQClose", SendMessageOptions.DontRequireReceiver);
            }
        }

        if(!isMain && isOpen)
        {
            isMainSelect = false;

            int d = this.transform.parent.childCount;
            // Fades are staggered so later siblings go first: with 5 children, qIndex 0 waits 0.4
            // s and qIndex 4 starts at once.
            float delayTime = (d - 1 - qIndex) * 0.1f;

            float a = widget.alpha;

            // Alpha goes from its current value to 0 over 0.2 s, and isOpen clears only when the
            // fade finishes.
            EasyTimer.External(this.gameObject, false).SetDelay(delayTime).SetDuration(0.2f).SetOnProcess((EasyTimer caller) => {
                widget.alpha = Mathf.Lerp(a, 0f, caller.percentage);
                if (caller.isFinish) {
                    isOpen = false;
                }
            }).Call();
        }
    }
}
