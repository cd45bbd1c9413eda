using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton tutorial driver. Steps are registered by number and run in increasing order. Progress,
/// completion and whether the yes/no offer was made are kept in GameState.
/// </summary>
public class Tutorial2
{
   private const string TUTORIAL_CURRENT_STEP_GAME_STATE = "tutorial_current_step";
   private const string TUTORIAL_IS_COMPLETE = "tutorial_is_complete";
   private const string TUTORIAL_CHOISE_WINDOW_SHOWED = "tutorial_choise_window_showed";

   private static Tutorial2 m_instance;
   private Tutorial2() {}

   private TutorialDisplay m_display;
   private Scene m_currentScene;

   private SortedList<int, Tutorial2Step> m_steps = new SortedList<int, Tutorial2Step>();

   private List<MouseResponder> m_availablesResponders = new List<MouseResponder>();


   /// <summary>
   /// Текущий шаг туториала 
   /// </summary>
   public static int currentStep
   {
      get {
        // Stored as float, so it is read back as float and truncated to int.
        return (int)(float)GameState.Get(TUTORIAL_CURRENT_STEP_GAME_STATE, 0f); 
      }
      set {
        GameState.Set(TUTORIAL_CURRENT_STEP_GAME_STATE, (float)value); 
      }
   }

   /// <summary>
   /// Флаг окончания прохождения туториала. При смене профиля, если этот флаг установлен будет отключен туториал для текущего модуля
   /// </summary>
   public static bool isComplete
   {
      get 
      {
        // Without a current profile the tutorial counts as not complete.
        if (Profiles.current != null)
          return (bool)GameState.Get(TUTORIAL_IS_COMPLETE, false);
      
        return false;
      }
      set
      {
         GameState.Set(TUTORIAL_IS_COMPLETE, value);
      }
   }

   /// <summary>
   /// Проверка, было ли сделано предложение пройти туториал.
   /// Необходимо для корректной перезагрузки туториала с диалоговым окном "желаете пройти туториал?"
   /// </summary>
   private bool choiseWindowShowed 
   {
       get
       {
         return (bool)GameState.Get(TUTORIAL_CHOISE_WINDOW_SHOWED, false);
       }
       set
       {
         GameState.Set(TUTORIAL_CHOISE_WINDOW_SHOWED, value);
       }
   }

   ///Синглтон
   public static Tutorial2 instance{
      get { return m_instance ?? (m_instance = new Tutorial2()); }
   }

   /// <summary>
   /// Элементы, кликабельные во время туториала
   /// </summary>
   public List<MouseResponder> availablesResponders {
      get { return m_availablesResponders; }
      set { m_availablesResponders = value; }
   }

   /// <summary>
   /// Отображаетели туториала
   /// </summary>
   public TutorialDisplay display{
      get { return m_display; }
   }

   /// <summary>
   /// Запускает туториал для выбранной сцены.
   /// </summary>
   /// <param name="scene">Сцена.</param>
   public void Start(Scene scene, bool showDialog = true)
   {
      m_currentScene = scene;
      // The offer is made only once per saved state, and declining it marks the tutorial complete.
      // With showDialog false and no offer made yet, neither branch runs and nothing starts.
      if(!choiseWindowShowed && showDialog)
      {
         RequestDialog<bool>.DoShow("yesno_dialog", (dialog) => 
         {
            choiseWindowShowed = true;
            if (dialog.result)
            {
               if(display != null)
                  display.Destroy();
                
               m_display = new TutorialDisplay(scene);
               display.skipButton.onMouseClick += (responder)=>
               {
                  Skip();
               };
               m_availablesResponders.Add(display.skipButton);
               ActivateStep(currentStep);
            }
            else
               isComplete = true;
        
        }, Localization.GetString("want_tutorial", "tutorial"));
      }
      else if (!isComplete && choiseWindowShowed)
      {
         if(display != null)
            display.Destroy();
                
         m_display = new TutorialDisplay(scene);
         display.skipButton.onMouseClick += (responder)=>
         {
            Skip();
         };
         m_availablesResponders.Add(display.skipButton);
         ActivateStep(currentStep);

         m_currentScene.onBecameTop += ShowTutorial;
         m_currentScene.onResignTop += HideTutorial;
      }
   }

   /// <summary>
   /// Пропустить туториал и очистить все его сохраняемые данные
   /// </summary>
   private void Skip()
   {
      isComplete = true;
      display.HideAll();
      App.SetTargetResponder(null);
      IngamePanel.SGButtonShow();
   }

   /// <summary>
   /// Метод установки текущей сцены. Используется при пересоздании сцен во время туториала
   /// </summary>
   /// <param name="scene">Сцена.</param>
   public void SetCurrentScene(Scene scene)
   {
     if(display != null)
        display.Destroy();

     m_currentScene = scene;
     m_currentScene.onBecameTop += ShowTutorial;
     m_currentScene.onResignTop += HideTutorial;
     m_display = new TutorialDisplay(scene);
     display.skipButton.onMouseClick += (responder)=>
     {
        Skip();
     };
     m_availablesResponders.Add(display.skipButton);
     ShowTutorial();
   }

   /// <summary>
   /// Регистрирует шаг туториала. 
   /// </summary>
   /// <param name="stepNumber">Номер шага.</param>
   /// <param name="step">Шаг.</param>
   public void RegisterTutorialStep(int stepNumber, Tutorial2Step step)
   {
      Tutorial2Step localStep = step;

      localStep.onFinish += OnStepFinish;
      localStep.onTutorialObjectAction += OnStepElementAction;
      localStep.onStart += OnStepStart;

      // Registering a number again replaces the earlier step. The old step keeps its handlers, but
      // OnStepFinish ignores it because it compares against the registered step.
      if(!m_steps.ContainsKey(stepNumber))
         m_steps.Add(stepNumber, localStep);
      else
         m_steps[stepNumber] = localStep;
   }

   /// <summary>
   /// Колбэк для запука следующего шага по событию OnFinish от шагов туториала
   /// </summary>
   /// <param name="step">Шаг.</param>
   private void OnStepFinish(Tutorial2Step step)
   {
      // Only the registered current step can advance. Finishes from any other step are ignored. If
      // the next number has no step, ActivateStep just shows the SG button.
      if (m_steps.ContainsKey(currentStep) && m_steps[currentStep] == step)
      {
         step.visible = false;
         App.SetTargetResponder(null);
         currentStep ++;
         display.HideStep(step);
         ActivateStep(currentStep);
      }
   }

   private void OnStepStart(Tutorial2Step step)
   {
      SetTargetRespondersFromStep(step);
   }

   /// <summary>
   /// Устанавливает кликабельные элементы для переданного шага, как текущие кликабельные элементы для туториала (App.Target)
   /// </summary>
   /// <param name="step">Шаг.</param>
   private void SetTargetRespondersFromStep(Tutorial2Step step)
   {
      List<MouseResponder> respondersFromStep = new List<MouseResponder>();
      foreach(Tutorial2Step.TutorialActionObject taO in step.availableObjects)
      {
         respondersFromStep.Add(taO.element);
      }
      // The step's own elements plus the shared ones, such as the skip button.
      respondersFromStep.AddRange(m_availablesResponders);
      App.SetTargetResponders(respondersFromStep);
   }

   /// <summary>
   /// Колбэк обработки действия над элементом туториала, запускает DisplayAction 
   /// </summary>
   /// <param name="step">Шаг.</param>
   /// <param name="element">Элемент.</param>
   private void OnStepElementAction(Tutorial2Step step, Tutorial2Step.TutorialActionObject element)
   {
      // Other DisplayAction values do nothing.
      switch (element.displayAction)
      {
          case Tutorial2Step.DisplayAction.Show:
            display.ShowStep(step);
            break;
          case Tutorial2Step.DisplayAction.Hide:
            display.HideAll();
          break;
          case Tutorial2Step.DisplayAction.HideAllArrows:
            display.HideArrows();
            break;
          case Tutorial2Step.DisplayAction.ShowAllArrows:
            display.ShowArrows(step.arrows);
          break;
      }
   }

   /// <summary>
   /// Скрывает отображение попапов туториала и стрелок. Используется во всплывающем экране "в сторону"
   /// </summary>
   public void HideTutorial()
   {
      if (!isComplete && display!=null)
      {
         IngamePanel.SGButtonShow();
         display.HideAll();
         App.SetTargetResponder(null);
      }
   }

   /// <summary>
   /// Отображает отображение попапов туториала и стрелок. Используется при возвращении из всплывающего экрана "в сторону".
   /// Вызывается из колбэка OnBecameTop сцены, выполняется для текущего шага
   /// </summary>
   public void ShowTutorial()
   {
        // Scenes are matched by name, not by reference, so a recreated scene with the same name
        // still shows the step. Unlike ActivateStep, this does not call Start on the step again.
        if (!isComplete 
          && m_steps.ContainsKey(currentStep)
          && m_steps[currentStep].scene != null 
          && m_steps[currentStep].scene.name == m_currentScene.name)
      {
         IngamePanel.SGButtonHide();
         SetTargetRespondersFromStep(m_steps[currentStep]);
         display.ShowStep(m_steps[currentStep]);
         m_steps[currentStep].visible = true;
      }
   }

   /// <summary>
   /// Активирует шаг туториала
   /// </summary>
   /// <param name="number">Номер шага.</param>
   private void ActivateStep(int number)
   {
        // Same name-based scene check as ShowTutorial. When it fails, the step is not started and
        // the SG button is shown.
        if (m_steps.ContainsKey(number) 
          && m_currentScene != null 
          && m_steps[number].scene != null 
          && m_currentScene.name == m_steps[number].scene.name)
      {
         IngamePanel.SGButtonHide();
         display.ShowStep(m_steps[number]);
         m_steps[number].visible = true;
         m_steps[number].Start();
      }
      else
         IngamePanel.SGButtonShow();
   }

   /// <summary>
   /// Перезапускает шаг с номером
   /// </summary>
   /// <param name="number">Номер шага.</param>
   public void RevertStep(int number)
   {
      
      // Unknown numbers are ignored. The current step is hidden before currentStep changes,
      // because after that it can no longer be looked up.
      if (m_steps.ContainsKey(number))
      {
         if (m_steps.ContainsKey(currentStep))
             display.HideStep(m_steps[currentStep]);

         currentStep = number;
         m_steps[number].Revert();
         ActivateStep(number);
      }
   }
}
